/*
 * Builds, in code, the item view for one market schedule day: a bold initial above a round 25-unit
 * badge showing the day number, all bound to a MarketScheduleDay. Colours come from theme-aware
 * application resources, which GetAppThemeBinding turns into bindings. CreateTrigger wraps that
 * lookup in data triggers that recolour parts while the day's Selected or Disabled flag is true.
 */
#nullable disable
using global::System.Collections.Generic;
using global::CommunityToolkit.Maui;
using global::Microsoft.Maui.Controls;
using global::Microsoft.Maui.Controls.Shapes;
using global::Microsoft.Maui.Controls.Xaml;
using global::OblaDor.Maui.Models;
using global::OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MarketPlanScheduledTabPage : BaseMarketTabContentPage<MarketPlanScheduledTabViewModel>
	{
		/// <summary>
		/// Nested in the page; LoadDataTemplate builds a new view tree on each call.
		/// </summary>
		private sealed class ScheduleDayTemplate
		{
			/// <summary>
			/// Builds the view of one schedule day: its initial above a round badge with the day number.</summary>
			internal object LoadDataTemplate()
			{
				var layout = new VerticalStackLayout();

				var initialLabel = new Label
				{
					HorizontalOptions = LayoutOptions.Center,
					FontFamily = "CentraAndmore-Bold",
					FontSize = 16.0,
				};
				initialLabel.SetBinding(Label.TextProperty, new Binding(nameof(MarketScheduleDay.Initial)));
				// This bound colour is the default; the Disabled trigger replaces it while the day
				// is disabled.
				initialLabel.SetBinding(Label.TextColorProperty, GetAppThemeBinding("PrimaryForegroundAppThemeColor"));
				initialLabel.Triggers.Add(CreateTrigger(typeof(Label), nameof(MarketScheduleDay.Disabled), Label.TextColorProperty, "DisabledForegroundAppThemeColor"));
				layout.Children.Add(initialLabel);

				var badge = new Border
				{
					StrokeThickness = 0.0,
					Margin = new Microsoft.Maui.Thickness(0.0, 3.0, 0.0, 0.0),
					WidthRequest = 25.0,
					HeightRequest = 25.0,
					StrokeShape = new RoundRectangle { CornerRadius = new Microsoft.Maui.CornerRadius(20.0) },
				};
				// The badge gets no background of its own here, so it shows as an orange circle
				// only while the day is selected.
				badge.Triggers.Add(CreateTrigger(typeof(Border), nameof(MarketScheduleDay.Selected), VisualElement.BackgroundColorProperty, "OrangeBackgroundAppThemeColor"));

				var numberLabel = new Label();
				numberLabel.SetBinding(Label.TextColorProperty, GetAppThemeBinding("PrimaryForegroundAppThemeColor"));
				numberLabel.SetBinding(Label.TextProperty, new Binding(nameof(MarketScheduleDay.Number)));
				numberLabel.HorizontalOptions = LayoutOptions.Center;
				numberLabel.VerticalOptions = LayoutOptions.Center;
				numberLabel.FontFamily = "CentraAndmore";
				numberLabel.FontSize = 16.0;
				// While selected, the number takes the primary background colour and sits on the
				// orange badge.
				numberLabel.Triggers.Add(CreateTrigger(typeof(Label), nameof(MarketScheduleDay.Selected), Label.TextColorProperty, "PrimaryBackgroundAppThemeColor"));
				numberLabel.Triggers.Add(CreateTrigger(typeof(Label), nameof(MarketScheduleDay.Disabled), Label.TextColorProperty, "DisabledForegroundAppThemeColor"));

				badge.Content = numberLabel;
				layout.Children.Add(badge);
				return layout;
			}

			private static DataTrigger CreateTrigger(System.Type targetType, string path, BindableProperty property, string colorKey)
			{
				// The bound value is compared with the string "True", so the setter applies while
				// the flag is true.
				var trigger = new DataTrigger(targetType)
				{
					Binding = new Binding(path),
					Value = "True",
				};
				trigger.Setters.Add(new Setter
				{
					Property = property,
					Value = GetAppThemeBinding(colorKey),
				});
				return trigger;
			}

			/// <summary>
			/// Throws KeyNotFoundException when there is no current application, the key is
			/// missing, or the resource is not an AppThemeObject.
			/// </summary>
			private static BindingBase GetAppThemeBinding(string key)
			{
				var application = Microsoft.Maui.Controls.Application.Current;
				if (application != null
					&& application.Resources.TryGetValue(key, out var resource)
					&& resource is AppThemeObject appThemeObject)
				{
					return appThemeObject.GetBinding();
				}

				throw new KeyNotFoundException($"Resource not found for key {key}");
			}
		}
	}
}
