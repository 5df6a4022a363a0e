/*
 * Pairs a display name with a single character, giving the character as text and as a four-digit
 * lowercase hex code.
 */
namespace OblaDor.Maui.Models;

public class Glyph
{
    public char Unicode { get; }
    public string Value => Unicode.ToString();
    public string Name { get; }

    /// <summary>
    /// Example: 'A' gives "0041".
    /// </summary>
    public string StringValue => $"{Convert.ToUInt16(Unicode):X4}".ToLower();

    public Glyph(string name, char unicode)
    {
        ArgumentNullException.ThrowIfNull(name);

        Name = name;
        Unicode = unicode;
    }

    public override string ToString() => $"Value: {Value} Name: {Name}";
}
