/*
 * Formats a map of navigation stacks, keyed by tab or by root page, as one bracketed line for
 * debug logs. Each key is written next to its stack, and the stack is rendered by the Core
 * collection helper with every route turned into its URI string.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Core.Extensions;
using OblaDor.Maui.Enums;
using TabType = OblaDor.Maui.Application.Enums.TabType;
using System.Text;

namespace OblaDor.Maui.Extensions
{
    public static class DictionaryExtensions
    {
        public static string ToDebugString(this IDictionary<TabType, Stack<NavigationRoute>> navigationStacksByTab)
        {
            var sb = new StringBuilder();

            foreach (var tabType in navigationStacksByTab.Keys)
            {
                // The separator goes only before the second and later entries, so there is no
                // leading comma and an empty dictionary gives "[]".
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append($"{tabType}: {navigationStacksByTab[tabType].ToDebugString(nr => nr.ToUriString())}");
            }

            return $"[{sb}]";
        }
        
        public static string ToDebugString(this IDictionary<RootPageType, Stack<NavigationRoute>> navigationStacksByTab)
        {
            var sb = new StringBuilder();

            foreach (var rootPageType in navigationStacksByTab.Keys)
            {
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append($"{rootPageType}: {navigationStacksByTab[rootPageType].ToDebugString(nr => nr.ToUriString())}");
            }

            return $"[{sb}]";
        }
    }
}
