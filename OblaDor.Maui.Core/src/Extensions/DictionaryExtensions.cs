/*
 * Extension methods that turn string-keyed dictionaries into text: a bracketed, comma-separated
 * "key: value" list for logging, or a URL query string. A further helper builds a dictionary from
 * name/value tuples. The three ToDebugString overloads share one loop shape, and the list-valued
 * overload passes each value to ListExtensions.ToDebugString. Keys and values are written with
 * their ToString text exactly as they are, with no escaping.
 */
using System.Text;

namespace OblaDor.Maui.Core.Extensions
{
	public static class DictionaryExtensions
	{
		/// <summary>
		/// Turns (name, value) tuples into a parameter dictionary.
		/// </summary>
		public static IDictionary<string, object> ToParametersDictionary(this Tuple<string, object>[] tuples)
		{
			// ToDictionary throws ArgumentException when two tuples share a name and
			// ArgumentNullException when a name is null, so the names must be unique and non-null.
			return tuples.ToDictionary(t => t.Item1, t => t.Item2);
		}

		public static string ToDebugString(this IDictionary<string,object> dictionary)
		{
			StringBuilder stringBuilder = new StringBuilder();

			foreach(var key in dictionary.Keys)
			{
				// The separator goes before every entry except the first. For example, {a:1, b:2}
				// gives "[a: 1, b: 2]", and an empty dictionary gives "[]".
				if(stringBuilder.Length > 0)
				{
					stringBuilder.Append(", ");
				}

				stringBuilder.Append($"{key}: {dictionary[key]}");
			}

			return $"[{stringBuilder}]";
		}

        public static string ToDebugString(this IDictionary<string,string> dictionary)
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (var key in dictionary.Keys)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(", ");
                }

                stringBuilder.Append($"{key}: {dictionary[key]}");
            }

            return $"[{stringBuilder}]";
        }

        public static string ToDebugString<T>(this IDictionary<string,List<T>> dictionary) where T : class
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (var key in dictionary.Keys)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(", ");
                }

                // Each List<T> value uses the ListExtensions overload rather than the IEnumerable
                // one, so the output nests as "k: [x, y]".
                stringBuilder.Append($"{key}: {dictionary[key].ToDebugString()}");
            }

            return $"[{stringBuilder}]";
        }

        public static string ToQueryString(this IDictionary<string,object> dictionary)
		{
			StringBuilder stringBuilder = new StringBuilder();

			// An entry is skipped when its key or value is null. The first kept entry gets "?" and
			// later ones get "&", so {a:1, b:null, c:2} gives "?a=1&c=2", and an empty dictionary
			// gives an empty string.
			if(dictionary.Count > 0)
			{
				foreach(var key in dictionary.Keys)
				{
					var item = dictionary[key];

					if(key != null && item != null)
					{
						stringBuilder.Append(stringBuilder.Length == 0 ? "?" : "&");

						stringBuilder.Append($"{key}={item}");
					}
				}
			}

			return stringBuilder.ToString();
		}
	}
}
