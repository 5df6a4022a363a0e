/*
 * Turns a "Name=Int" query fragment into a typed pair of a QueryParameterName enum member and an
 * int. The string overload splits on '=' and passes both halves to the two-string Parse, which
 * throws InvalidDeepLinkException on an unknown name or a non-integer value. TryParse wraps that
 * path and reports any failure as false.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace OblaDor.Maui.Application.Navigation
{
    public sealed class IntQueryParameter : IParsable<IntQueryParameter>
    {
        public QueryParameterName Name { get; private set; }
        public int Value { get; private set; }

        public IntQueryParameter(QueryParameterName name, int value)
        {
            Name = name;
            Value = value;
        }

        public static IntQueryParameter Parse(string name, string value)
        {
            if (!Enum.TryParse(name, out QueryParameterName paramName))
            {
                throw new InvalidDeepLinkException("Invalid query parameter nane detected: " + name);
            }
            // The value is read with the default int.TryParse rules; the IFormatProvider passed to
            // the other overloads is not forwarded here.
            if (!int.TryParse(value, out int paramValue))
            {
                throw new InvalidDeepLinkException("Invalid query parameter value detected: " + value);
            }

            return new IntQueryParameter(paramName, paramValue);
        }

        public static IntQueryParameter Parse(string s, IFormatProvider? provider = null)
        {
            var split = s.Split('=');
            // Exactly one '=' is required: "a=42" splits into two parts, while "a" or "a=4=2"
            // gives one or three parts and throws before any name lookup.
            if (split.Length != 2)
            {
                throw new OverflowException("Expect: Name=Int");
            }
            return Parse(split[0], split[1]);
        }

        public static bool TryParse([NotNullWhen(true)] string? s, IFormatProvider? provider, [MaybeNullWhen(false)] out IntQueryParameter result)
        {
            result = null;

            if (s == null) return false;

            // Catches every exception from Parse, including the split-count error, so callers get
            // false with result still null.
            try
            {
                result = Parse(s, provider);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
