/*
 * Lets the user pick a photo and returns it as a byte array. On iOS it asks for media permission
 * first and returns null if that is refused. Other platforms go straight to the picker, and a
 * cancelled pick also returns null.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.ViewModels;

namespace OblaDor.Maui.Services;

[ExcludeFromCodeCoverage]
public class MediaService : IMediaService
{
    public async Task<byte[]> PickPhotoAsync()
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            var permissionStatus = await Permissions.RequestAsync<Permissions.Media>();

            if (permissionStatus == PermissionStatus.Granted)
            {
                return await GetPhotoFromMedia();
            }
            else
            {
                return null;
            }
        }
        else
        {
            return await GetPhotoFromMedia();
        }
    }

    private async Task<byte[]> GetPhotoFromMedia()
    {
        // A null result means the user closed the picker without choosing a photo.
        var result = await MediaPicker.PickPhotoAsync();

        if (result != null)
        {
            var stream = await result.OpenReadAsync();

            return GetBytesFromStream(stream);
        }

        return null;
    }

    private byte[] GetBytesFromStream(Stream stream)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            // Copies from the stream's current position to its end, so the whole photo is read
            // when the stream is fresh.
            stream.CopyTo(ms);

            return ms.ToArray();
        }
    }
}
