/*
 * Formats a list of reference-type items as "[a, b]" with comma-and-space separators and "null"
 * for null items. For a List<T>, this overload is chosen over the IEnumerable one, so the
 * separators differ.
 */
using System.Text;

namespace OblaDor.Maui.Core.Extensions
{
    public static class ListExtensions
    {
        public static string ToDebugString<T>(this List<T> list) where T : class
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (var i in list)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(", ");
                }

                stringBuilder.Append(i == null ? "null" : i.ToString());
            }

            return $"[{stringBuilder}]";
        }
    }
}
