/*
 * Persists photos and blob photos through separate save and delete calls. Photo reads can include
 * deleted photos, and there are a blob purge query and a purge that takes meta ids.
 */
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces.Repositories
{
    public interface IPhotoRepository
    {
        /// <summary>
        /// includeDeleted defaults to false.
        /// </summary>
        IEnumerable<IPhotoDataModel> GetPhoto(string profileId, int marketId, string photoId, bool includeDeleted = false);
        IEnumerable<IBlobPhotoDataModel> GetBlobPhotosThatNeedToBePurged(User user);
        void DeleteBlobPhoto<TBlobPhoto>(TBlobPhoto blobPhoto) where TBlobPhoto : BlobPhoto;
        void DeletePhoto<TPhoto>(TPhoto photo) where TPhoto : Photo;
        /// <summary>
        /// Single saves return a string, while the batch SavePhotos returns nothing.
        /// </summary>
        string SavePhoto<TPhoto>(TPhoto photo) where TPhoto : Photo;
        string SaveBlobPhoto<TBlobPhoto>(TBlobPhoto blobPhoto) where TBlobPhoto : BlobPhoto;
        void PurgeBlobPhotos(IEnumerable<string> metaIds);
        void SavePhotos(IEnumerable<Photo> photos);
    }
}
