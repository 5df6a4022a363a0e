using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Tests.Data;

/// <summary>The exhibitor behind a map placemark's "building|floor|showroom" id, with the user's plan state.</summary>
[Collection(StandInServerCollection.Name)]
public class ExhibitorFloorMapTests(StandInServerFixture server)
{
    [Fact]
    public async Task A_floor_map_id_finds_the_exhibitor_of_any_of_its_showrooms_with_the_users_plan_state()
    {
        var user = new User("test-user-1", "Test", "User", "test-user-1@example.com");
        using var app = new AppServices(server);
        Assert.True(await app.SignedInSync().SyncMarketPageDataOneShotAsync(user.Id, 101, _ => { }));
        var brands = app.Get<IBrandService>();

        var found = new[] { "A|1|A-110", "B|3|B-310", "A|2|A-220", "A|1|A-999" }
            .Select(id => brands.GetExhibitorByFloorMapId(user.Id, 101, id))
            .Select(e => (e?.Exhibitor.MetaId, e?.IsOnMarketPlan));

        // Only exh-101-1 is on the seed plan; A-220 is Cedar's second showroom.
        Assert.Equal([("exh-101-1", true), ("exh-101-2", false), ("exh-101-3", false), (null, null)], found);
        // Another user's plan does not count.
        Assert.False(brands.GetExhibitorByFloorMapId("other-user-2", 101, "A|1|A-110")?.IsOnMarketPlan);
    }
}
