/*
 * Renders a sequence as "[a,b,c]" with no spaces, using the optional serializer per item or string
 * interpolation otherwise. A null sequence gives an empty string rather than "[]".
 */
namespace OblaDor.Maui.Core.Extensions
{
	public static class IEnumerableExtensions
	{
		public static string ToDebugString<T>(this IEnumerable<T> items, Func<T,string>? serializer = null)
		{
			if(items != null)
			{
				return $"[{string.Join(",", items.Select(t => Serialize<T>(t,serializer)))}]";
			}

			return string.Empty;
		}

		private static string Serialize<T>(T t, Func<T,string>? serializer = null)
		{
			if(serializer == null)
			{
				// Interpolation turns a null item into an empty text.
				return $"{t}";
			}
			else
			{
				return serializer(t);
			}
		}
	}
}
