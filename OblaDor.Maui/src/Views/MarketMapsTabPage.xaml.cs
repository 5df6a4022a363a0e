/*
 * Shows a market map in a web view when the view model asks for one. The constructor subscribes to
 * the view model's callback. Each non-empty channel name builds a new WebView whose URL is chosen
 * from that name, attaches two cookies scoped to the URL's host, and appends the view to the grid
 * declared in XAML.
 */
using OblaDor.Maui.Application.Enums;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;
using System.Net;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.Toolkit.Carousel;
using OblaDor.Maui.Core.Services;
using SVSelectionChangedEventArgs = Microsoft.Maui.Controls.SelectionChangedEventArgs;
using Application = Microsoft.Maui.Controls.Application;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketMapsTabPage : BaseMarketTabContentPage<MarketMapsTabViewModel>
{
	public MarketMapsTabPage(MarketMapsTabViewModel marketMapsViewModel,
		IAppNavigation appNavigation, IExceptionHandlerService exceptionHandlerService, ILogger<MarketMapsTabPage> logger)
		: base(marketMapsViewModel, appNavigation, exceptionHandlerService, logger)
	{
		marketMapsViewModel.AndroidMapRequestCreated += (property) =>
		{
			
			// Null or empty names are ignored, so no web view is added.
			if (!string.IsNullOrEmpty(property))
			{
				SetCookieAndDisplayWebView(property);
			}
		};

		
		
		InitializeComponent();
	}

	private void SetCookieAndDisplayWebView(string shortChannelName)
	{
		var webview = new WebView
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
		};

		var container = new CookieContainer();

		Uri uri =  shortChannelName switch
		{
			"lvm" => new Uri("https://www.show-west.example/Market-Map", UriKind.RelativeOrAbsolute),
			"lvapp" => new Uri("https://www.show-west.example/Market-Map", UriKind.RelativeOrAbsolute),
			"atlmkt" => new Uri("https://www.show-east.example/Market-Map", UriKind.RelativeOrAbsolute),
			"atlapp" => new Uri("https://www.garment-east.example/market-map", UriKind.RelativeOrAbsolute),
			"amc" => new Uri("https://www.trade-center.example/market-map",UriKind.RelativeOrAbsolute),
			_ => new Uri("https://www.show-west.example/Market-Map", UriKind.RelativeOrAbsolute)
				
		};

		// Domain is taken from the chosen URL's host, so CookieContainer.Add accepts the cookie
		// for that URI; both cookies expire five days after creation.
		var cookie = new Cookie
		{
			Name = "mauiAppMap",
			Expires = DateTime.UtcNow.AddDays(5),
			Value = "mauiAppMap",
			Domain = uri.Host,
			Path = "/"
		};
		
		var cookie2 = new Cookie
		{
			Name = "GDPRConsentCookieValue",
			Expires = DateTime.UtcNow.AddDays(5),
			Value = "gdpr-accepted",
			Domain = uri.Host,
			Path = "/"
		};
		
		container.Add(uri, cookie);
		container.Add(uri, cookie2);
		
		webview.Cookies = container;
		
		
		webview.Source = new UrlWebViewSource { Url = uri.ToString() };
		
		// Earlier web views stay in the grid, and each request appends another.
		mapContainerGrid.Children.Add(webview);
	}
}
