using OblaDor.Maui.Application.Navigation;

namespace OblaDor.Maui.Services;

/// <summary>
/// A typed deep-link query parameter (Application's IQueryParameter). The instance is a prototype: Parse turns a
/// name=value pair from a link into a parameter of the same type, throwing InvalidDeepLinkException for an
/// unknown name or a value of the wrong type.
/// </summary>
public abstract class QueryParameter(QueryParameterName name) : IQueryParameter
{
    public QueryParameterName Name { get; } = name;

    public abstract object Value { get; }

    public abstract QueryParameter Parse(string parameterName, string parameterValue);
}

public sealed class QueryParameterInt(QueryParameterName name, int value) : QueryParameter(name)
{
    public override object Value { get; } = value;

    public override QueryParameter Parse(string parameterName, string parameterValue)
    {
        var parsed = IntQueryParameter.Parse(parameterName, parameterValue);
        return new QueryParameterInt(parsed.Name, parsed.Value);
    }
}

public sealed class QueryParameterString(QueryParameterName name, string value) : QueryParameter(name)
{
    public override object Value { get; } = value;

    public override QueryParameter Parse(string parameterName, string parameterValue) =>
        Enum.TryParse(parameterName, out QueryParameterName queryParameterName)
            ? new QueryParameterString(queryParameterName, parameterValue)
            : throw new InvalidDeepLinkException("Invalid query parameter name detected: " + parameterName);
}
