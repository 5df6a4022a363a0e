/*
 * Declares photo storage for market plan items: raw image bytes go in, and the generic delete and
 * save calls are constrained to Photo or BlobPhoto types.
 */
using System.Collections.Generic;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Models;

namespace OblaDor.Maui.Infrastructure.Data.Repositories
{
    public interface IPhotoRepository
    {
        /// <summary>
        /// includeDeleted defaults to false, so callers must opt in to deleted photos.
        /// </summary>
        IEnumerable<PhotoDataModel> GetPhoto(User user, int marketId, string photoId, bool includeDeleted = false);
        string AddPhotoToMarketPlanItem(User user, byte[] imageBytes, int marketId, string exhibitorId, string brandId, string localPhotoId);
        void DeleteBlobPhoto<TBlobPhoto>(TBlobPhoto blobPhoto) where TBlobPhoto : BlobPhoto;
        void DeletePhoto<TPhoto>(TPhoto photo) where TPhoto : Photo;
        bool SavePhoto<TPhoto>(TPhoto photo) where TPhoto : Photo;
    }
}
