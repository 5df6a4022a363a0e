/*
 * Defines the code-behind for the scheduled market plan tab page, which sets up its XAML in the
 * constructor. It also builds a data template that shows a group's building and floor as a single
 * line of styled text.
 */
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.Views;
using System;

namespace OblaDor.Maui.Views;

using OblaDor.Maui.Models;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Extensions;
using Syncfusion.Maui.Toolkit.Charts;

public partial class MarketPlanScheduledTabPage : BaseMarketTabContentPage<MarketPlanScheduledTabViewModel>
{
    public MarketPlanScheduledTabPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The factory runs once for each templated item, so every item gets its own label and spans.
    /// The bindings resolve against that item's binding context.
    /// </summary>
    private DataTemplate CreateBuildingFloorTemplate()
    {
        return new DataTemplate(() =>
        {
            var label = new Label
            {
                FontFamily = "CentraSelvelix",
                FontSize = 12d,
                CharacterSpacing = -1d,
                Margin = new Thickness(10d, 0d, 0d, 0d)
            };

            const string textColorKey = "TertiaryForegroundAppThemeColor";
            // Page resources are checked first, then application resources. If neither has the
            // key, or the value is not an AppThemeColor, the label keeps its default text color.
            if (Resources.TryGetValue(textColorKey, out var textColor)
                || global::Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue(textColorKey, out textColor) == true)
            {
                if (textColor is AppThemeColor themeColor)
                {
                    label.SetBinding(Label.TextColorProperty, themeColor.GetBinding());
                }
            }

            var buildingSpan = new Span();
            buildingSpan.SetBinding(Span.TextProperty, nameof(MarketPlanItemModelGroup.BuildingId));

            // For example, BuildingId "B2" and FloorNumber 3 render as "B2 , Floor 3".
            var separatorSpan = new Span { Text = " , Floor " };

            var floorSpan = new Span();
            floorSpan.SetBinding(Span.TextProperty, nameof(MarketPlanItemModelGroup.FloorNumber));

            var formattedText = new FormattedString();
            formattedText.Spans.Add(buildingSpan);
            formattedText.Spans.Add(separatorSpan);
            formattedText.Spans.Add(floorSpan);
            label.FormattedText = formattedText;

            return label;
        });
    }
}
