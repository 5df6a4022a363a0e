/*
 * Drives the app from the landing page through sign-in, then checks that the all-markets page
 * binds exactly the two seeded market cards, 101 and 102, in that order.
 */
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;
using OblaDor.Maui.Tests.Data;

namespace OblaDor.Maui.Tests.App;

public class StartTests(StandInServerFixture server) : AppTest(server)
{
    [Fact]
    public async Task The_app_starts_on_the_landing_page_and_a_signed_in_user_reaches_the_seed_markets()
    {
        await PageAsync<LandingPage>();

        await SignInAsync();

        var page = await PageAsync<AllMarketsPage>();
        // The lambda returns null until the card list has exactly two entries, so UntilAsync hands
        // back a copy of the list only at that count.
        var markets = await UntilAsync(() => ((AllMarketsPageModel)page.BindingContext).MarketCards is { Count: 2 } cards ? cards.ToList() : null);
        Assert.Equal([101, 102], markets.Select(m => m.MarketId));
    }
}
