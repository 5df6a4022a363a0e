/*
 * Reads, saves, deletes and purges photo documents and the blob photo documents linked to them in
 * the Couchbase Lite database. Queries come back as deserializing collections built from the
 * query, while writes go straight to the data manager, which works with PhotoEntity and
 * BlobPhotoEntity, so core models are either cast or copied into those types before a save or
 * delete. The batch methods first look each id up and act only on documents still stored.
 */
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Collections;
using OblaDor.Maui.Infrastructure.Data.Entities;
using OblaDor.Maui.Infrastructure.Logging;
using Couchbase.Lite.Query;
using Extensions.CouchbaseLite.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Infrastructure.Data.Repositories;

public class PhotoRepository : IPhotoRepository
{
    private readonly IDataSource _dataSource;
    private readonly IDataModelDeserializer _dataModelDeserializer;
    private readonly ILogger<PhotoRepository> _logger;

    public PhotoRepository([FromKeyedServices("CouchbaseLiteDatabase")] IDataSource dataSource, IDataModelDeserializer dataModelDeserializer, ILogger<PhotoRepository> logger)
    {
        _dataSource = dataSource;
        _dataModelDeserializer = dataModelDeserializer;
        _logger = logger;
    }

    /// <summary>
    /// Returns the photo with the given document id along with any blob photo whose photo_id points
    /// back at it; a photo with no blob still comes back through the left join. profileId only tags
    /// the log entry, and includeDeleted goes straight to the not-deleted filter on the photo.
    /// </summary>
    public IEnumerable<IPhotoDataModel> GetPhoto(string profileId, int marketId, string photoId, bool includeDeleted = false)
    {
        ArgumentException.ThrowIfNullOrEmpty(photoId, nameof(photoId));

        var query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<PhotoEntity, BlobPhotoEntity>())
                                .From(_dataSource.QueryHelper.GetDataSource<PhotoEntity>())
                                .Join(Join.LeftOuterJoin(_dataSource.QueryHelper.GetDataSource<BlobPhotoEntity>())
                                          .On(_dataSource.QueryHelper.GetPropertyExpression<BlobPhotoEntity>("photo_id")
                                                         .EqualTo(_dataSource.QueryHelper.GetMetaIdExpression<PhotoEntity>())))
                                .Where(_dataSource.QueryHelper.GetMetaIdExpression<PhotoEntity>()
                                                .EqualTo(Expression.String(photoId))
                                          .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<PhotoEntity>(includeDeleted)));

        _logger.LogUserQuerying(nameof(GetPhoto), profileId, query.Explain());

        return new CbLiteDeserializingCollection<IPhotoDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetPhoto), query, _dataModelDeserializer, _logger);
    }

    /// <summary>
    /// Selects photos that have both a blobPhoto_id and a url, inner-joined to their live blob
    /// photo by its document id; this join follows the photo's blobPhoto_id, the reverse direction
    /// from GetPhoto, so photos without a matching blob drop out. The user only tags the log entry.
    /// </summary>
    public IEnumerable<IBlobPhotoDataModel> GetBlobPhotosThatNeedToBePurged(User user)
    {
        var query = QueryBuilder.Select(_dataSource.QueryHelper.GetSelectResults<PhotoEntity, BlobPhotoEntity>())
                                .From(_dataSource.QueryHelper.GetDataSource<PhotoEntity>())
                                .Join(Join.InnerJoin(_dataSource.QueryHelper.GetDataSource<BlobPhotoEntity>())
                                          .On(_dataSource.QueryHelper.GetMetaIdExpression<BlobPhotoEntity>()
                                                         .EqualTo(_dataSource.QueryHelper.GetPropertyExpression<PhotoEntity>("blobPhoto_id"))))
                                .Where(_dataSource.QueryHelper.GetPropertyExpression<PhotoEntity>(nameof(PhotoEntity.blobPhoto_id))
                                                .IsValued()
                                          .And(_dataSource.QueryHelper.GetPropertyExpression<PhotoEntity>(nameof(PhotoEntity.url))
                                                          .IsValued())
                                          .And(_dataSource.QueryHelper.GetIsNotDeletedExpression<BlobPhotoEntity>(false)));

        _logger.LogUserQuerying(nameof(GetBlobPhotosThatNeedToBePurged), user.Id, query.Explain());

        return new CbLiteDeserializingCollection<IBlobPhotoDataModel>(_dataSource.DataManager.DatabaseName, nameof(GetBlobPhotosThatNeedToBePurged), query, _dataModelDeserializer, _logger);
    }

    public void DeleteBlobPhoto<TBlobPhoto>(TBlobPhoto blobPhoto)
        where TBlobPhoto : OblaDor.Maui.Core.Models.BlobPhoto
    {
        ArgumentNullException.ThrowIfNull(blobPhoto, nameof(blobPhoto));

        // EnsureType only casts: the argument must already be the entity type the data manager expects.
        _dataSource.DataManager.Delete<BlobPhotoEntity>(blobPhoto.EnsureType<BlobPhotoEntity>());
    }

    public void DeletePhoto<TPhoto>(TPhoto photo)
        where TPhoto : OblaDor.Maui.Core.Models.Photo
    {
        ArgumentNullException.ThrowIfNull(photo, nameof(photo));

        _dataSource.DataManager.Delete<PhotoEntity>(photo.EnsureType<PhotoEntity>());
    }

    /// <summary>
    /// Returns the string the data manager's Save gives back for the stored document.
    /// </summary>
    public string SavePhoto<TPhoto>(TPhoto photo) where TPhoto : OblaDor.Maui.Core.Models.Photo
    {
        ArgumentNullException.ThrowIfNull(photo, nameof(photo));

        // A core model is copied into the entity the data manager expects; an entity is saved as is.
        return _dataSource.DataManager.Save<PhotoEntity>(photo as PhotoEntity ?? new PhotoEntity(photo));
    }

    public string SaveBlobPhoto<TBlobPhoto>(TBlobPhoto blobPhoto)
        where TBlobPhoto : OblaDor.Maui.Core.Models.BlobPhoto
    {
        ArgumentNullException.ThrowIfNull(blobPhoto, nameof(blobPhoto));

        return _dataSource.DataManager.Save<BlobPhotoEntity>(blobPhoto as BlobPhotoEntity ?? new BlobPhotoEntity(blobPhoto));
    }

    /// <summary>
    /// Saves the given photos whose documents are still stored in one batch; ids with no stored
    /// document are skipped.
    /// </summary>
    public void SavePhotos(IEnumerable<Core.Models.Photo> photos)
    {
        // Each stored document is fetched only to check that it exists; what gets saved is a fresh
        // copy built from the given photo. Three photos of which one has no stored document give a
        // batch of two.
        var documents = new List<PhotoEntity>();

        foreach (var photo in photos)
        {
            var document = _dataSource.Get<PhotoEntity>(photo.MetaId);

            if (document is not null)
            {
                documents.Add(new PhotoEntity(photo));
            }
        }

        // An empty batch, as when no photos are given or none are stored, never reaches SaveBatch.
        if (documents.Any())
        {
            _dataSource.DataManager.SaveBatch(documents.ToArray());
        }
    }

    /// <summary>
    /// Purges the blob photos whose ids are still stored, passing the fetched documents themselves
    /// rather than copies built from the ids; unknown ids are skipped.
    /// </summary>
    public void PurgeBlobPhotos(IEnumerable<string> metaIds)
    {
        var documents = new List<BlobPhotoEntity>();

        foreach (var blobPhotoMetaId in metaIds)
        {
            var document = _dataSource.Get<BlobPhotoEntity>(blobPhotoMetaId);

            if (document is not null)
            {
                documents.Add(document);
            }
        }

        // Unlike SavePhotos, this call runs even when no id matched and the list is empty.
        _dataSource.DataManager.PurgeDocumentsFromCollection(documents);
    }
}
