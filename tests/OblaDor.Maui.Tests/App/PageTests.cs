using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Navigation;
using OblaDor.Maui.Tests.Data;
using OblaDor.Maui.Views;

namespace OblaDor.Maui.Tests.App;

public class PageTests(StandInServerFixture server) : AppTest(server)
{
    [Fact]
    public async Task Every_page_the_program_registers_comes_from_the_container_with_its_view_model()
    {
        await SignInAsync();
        await PageAsync<AllMarketsPage>();
        // The parameters the pushed pages' view models read from the app state in their constructors.
        var appStateManager = Services.GetRequiredService<IAppStateManager>();
        await OnLoop(() =>
        {
            appStateManager.Update(TestUser, new NavigationRoute(NavigationConstants.MarketHomeRouteAbsolutePath, true, new Dictionary<string, object>
            {
                ["MarketId"] = 101, ["ExhibitorId"] = "exh-101-1", ["ExhibitorName"] = "Aurora Home Furnishings",
                ["ExhibitorCoreBrandId"] = "CB-1001", ["Sku"] = "VP12213", ["IsScannedProduct"] = true, ["ProductScanId"] = "",
            }));
            return true;
        });
        var registered = Services.GetRequiredService<IServiceProviderIsService>();
        var pages = typeof(BaseContentPage<>).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && registered.IsService(t) && BasePageType(t) is not null)
            .ToList();

        // The 8 shell pages of AppShell.xaml and the 21 AddTransientPage routes of MauiProgram.
        Assert.Equal(29, pages.Count);
        foreach (var pageType in pages)
        {
            var page = await OnLoop(() => (Page)Services.GetRequiredService(pageType));
            Assert.IsType(BasePageType(pageType)!.GetGenericArguments()[0], page.BindingContext, exactMatch: false);
        }

        await Task.Delay(1500); // the drawers' opening animations end before the app stops (else they throw into the next test)
    }

    private static Type? BasePageType(Type? type)
    {
        for (; type is not null; type = type.BaseType)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BaseContentPage<>))
            {
                return type;
            }
        }
        return null;
    }
}
