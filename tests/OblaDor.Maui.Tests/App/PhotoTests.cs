/*
 * Checks the photo life cycle: a dedicated user opens market 101, saves a photo for an exhibitor,
 * and waits until replication has produced a server url and the local blob is gone. Downloading
 * that url must give back exactly the saved bytes.
 */
using Microsoft.Extensions.DependencyInjection;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.Views;
using OblaDor.Maui.Tests.Data;

namespace OblaDor.Maui.Tests.App;

public class PhotoTests(StandInServerFixture server) : AppTest(server)
{
    /// <summary>A user of its own, so the saved photo stays out of test-user-1's seed channel.</summary>
    private static readonly User Photographer = new("test-user-19", "Photo", "Grapher", "photographer@example.com", "");

    [Fact]
    public async Task A_saved_photo_replicates_and_its_blob_is_purged_once_the_server_gave_the_photo_a_url()
    {
        await SignInAsync(Photographer);
        var markets = await PageAsync<AllMarketsPage>();
        var card = await UntilAsync(() => ((AllMarketsPageModel)markets.BindingContext).MarketCards?.FirstOrDefault(c => c.MarketId == 101));
        await OnLoop(() => { ((AllMarketsPageModel)markets.BindingContext).GoToMarketCommand.Execute(card); return true; });
        var home = (MarketHomeTabViewModel)(await PageAsync<MarketHomeTabPage>()).BindingContext;
        // Home is ready once it is no longer busy and shows content blocks.
        await UntilAsync(() => home is { IsBusy: false, MarketContentBlocks.Count: > 0 });
        // The photo is tied to this exhibitor, so the test waits until the exhibitor is in the
        // local repository.
        await UntilAsync(() => Services.GetRequiredService<IBrandRepository>().GetExhibitor("exh-101-1"));

        var photos = Services.GetRequiredService<IPhotoService>();
        byte[] bytes = [0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9];
        var photoId = await OnLoop(() => photos.SavePhoto(Photographer.Id, bytes, 101, "exh-101-1", Guid.NewGuid().ToString()));

        // All three conditions must hold together: no blob model, no blob id, and a url, so a
        // photo that is uploaded but not yet purged keeps the wait going.
        var purged = await UntilAsync(() => photos.GetPhoto(Photographer.Id, 101, photoId).SingleOrDefault() is { BlobPhoto: null, Photo: { blobPhoto_id: null, url: not null } } model
            ? model.Photo : null);
        using var http = new HttpClient();
        // The bytes read from the server url must equal the bytes that were saved.
        Assert.Equal(bytes, await http.GetByteArrayAsync(purged.url));
        // No note was given, so the saved note is an empty string.
        Assert.Equal("", purged.note);
    }
}
