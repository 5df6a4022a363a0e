/*
 * Photo reads, saves and deletes, plus a SavePhoto overload that takes raw image bytes.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IPhotoService
{
    IEnumerable<IPhotoDataModel> GetPhoto(string profileId, int marketId, string photoId, bool includeDeleted = false);
    /// <summary>
    /// Builds the photo from bytes together with profile, market, exhibitor and local photo id
    /// instead of taking a Photo. Like the generic overload, it returns a string.
    /// </summary>
    string SavePhoto(string profileId, byte[] imageBytes, int marketId, string exhibitorId, string localPhotoId);
    void DeleteBlobPhoto<TBlobPhoto>(TBlobPhoto blobPhoto) where TBlobPhoto : BlobPhoto;
    void DeletePhoto<TPhoto>(TPhoto photo) where TPhoto : Photo;
    string SavePhoto<TPhoto>(TPhoto photo) where TPhoto : Photo;
}
