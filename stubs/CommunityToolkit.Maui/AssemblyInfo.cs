// Stand-in for CommunityToolkit.Maui (not served here), written from the app's calls: the toolkit XAML schema.
[assembly: XmlnsDefinition(CommunityToolkit.Maui.Schema.Url, "CommunityToolkit.Maui")]
[assembly: XmlnsDefinition(CommunityToolkit.Maui.Schema.Url, "CommunityToolkit.Maui.Converters")]
[assembly: XmlnsDefinition(CommunityToolkit.Maui.Schema.Url, "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition(CommunityToolkit.Maui.Schema.Url, "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition(CommunityToolkit.Maui.Schema.Url, "CommunityToolkit.Maui.Extensions")]
[assembly: Microsoft.Maui.Controls.XmlnsPrefix(CommunityToolkit.Maui.Schema.Url, "toolkit")]

namespace CommunityToolkit.Maui
{
    static class Schema
    {
        public const string Url = "http://schemas.microsoft.com/dotnet/2022/maui/toolkit";
    }
}
