// Stand-in for CommunityToolkit.Maui (not served here), written from the app's calls: the value converters.
using System.Collections;
using System.Globalization;
using Microsoft.Maui.Controls.Xaml;

namespace CommunityToolkit.Maui.Converters;

/// <summary>A converter that can also be written as a markup extension (<c>{toolkit:IsNotNullConverter}</c>).</summary>
public abstract class BaseConverter : BindableObject, IValueConverter, IMarkupExtension<IValueConverter>
{
    public abstract object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture);

    public virtual object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException($"{GetType().Name} converts one way only.");

    public IValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
}

[AcceptEmptyServiceProvider]
public class InvertedBoolConverter : BaseConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => Invert(value);

    public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => Invert(value);

    static object Invert(object? value) => value is bool b
        ? !b
        : throw new ArgumentException("InvertedBoolConverter expects a bool.", nameof(value));
}

[AcceptEmptyServiceProvider]
public class IsNullConverter : BaseConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is null;
}

[AcceptEmptyServiceProvider]
public class IsNotNullConverter : BaseConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not null;
}

[AcceptEmptyServiceProvider]
public class IsStringNotNullOrEmptyConverter : BaseConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        !string.IsNullOrEmpty(value as string);
}

[AcceptEmptyServiceProvider]
public class IsListNotNullOrEmptyConverter : BaseConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is IEnumerable list && list.GetEnumerator().MoveNext();
}

[AcceptEmptyServiceProvider]
public class IntToBoolConverter : BaseConverter
{
    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        System.Convert.ToInt64(value ?? 0, culture) != 0;

    public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? 1 : 0;
}

[AcceptEmptyServiceProvider]
public class BoolToObjectConverter : BaseConverter
{
    public object? TrueObject { get; set; }
    public object? FalseObject { get; set; }

    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true ? TrueObject : FalseObject;

    /// <summary>
    /// Any value other than TrueObject gives false here, FalseObject included or not; the toolkit's
    /// BoolToObjectConverter instead returns false only for FalseObject and throws an
    /// ArgumentException for a value that matches neither.
    /// </summary>
    public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Equals(value, TrueObject);
}

/// <summary>Joins the non-empty items of a list; the converter parameter, when given, is the separator.</summary>
[AcceptEmptyServiceProvider]
public class ListToStringConverter : BaseConverter
{
    public string Separator { get; set; } = string.Empty;

    public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        ConvertFrom((value as IEnumerable)!, parameter as string, culture);

    public virtual string ConvertFrom(IEnumerable value, string? parameter = null, CultureInfo? culture = null)
    {
        ArgumentNullException.ThrowIfNull(value);
        var items = value.Cast<object?>()
            .Select(item => item?.ToString())
            .Where(text => !string.IsNullOrEmpty(text));
        return string.Join(parameter ?? Separator, items);
    }
}

public enum MultiBindingCondition
{
    None,
    All,
    Any,
    Exact,
    GreaterThan,
    LessThan,
}

/// <summary>Counts the true values of a MultiBinding and tests the count against <see cref="ConditionType"/>.</summary>
[AcceptEmptyServiceProvider]
public class VariableMultiValueConverter : IMultiValueConverter, IMarkupExtension<IMultiValueConverter>
{
    public MultiBindingCondition ConditionType { get; set; }
    public int Count { get; set; }

    public object? Convert(object?[]? values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values is null || values.Length == 0)
            return false;
        // Anything that is not a bool (e.g. an unset binding) counts as false.
        var trueCount = values.Count(v => v is true);
        return ConditionType switch
        {
            MultiBindingCondition.None => trueCount == 0,
            MultiBindingCondition.All => trueCount == values.Length,
            MultiBindingCondition.Any => trueCount > 0,
            MultiBindingCondition.Exact => trueCount == Count,
            MultiBindingCondition.GreaterThan => trueCount > Count,
            MultiBindingCondition.LessThan => trueCount < Count,
            _ => false,
        };
    }

    public object?[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException("VariableMultiValueConverter converts one way only.");

    public IMultiValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
}
