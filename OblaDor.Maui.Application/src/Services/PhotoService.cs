/*
 * Stores captured photos and purges their image blobs once they are ready. Saving a capture first
 * puts the exhibitor on the profile's market plan, then writes a Photo row linked to that plan
 * item, then writes a BlobPhoto row holding the bytes, then logs a capture activity. Separately, a
 * live query subscription tracks blob photos that are ready to be purged, for one user and one
 * market at a time. The market-change and pause/resume handlers stop and start that subscription,
 * and three fields record what is being watched.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Repositories;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Core.Services;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Application.Services;

public partial class PhotoService : IPhotoService
{
    private readonly IPhotoRepository _photoRepository;
    private readonly IMarketPlanService _marketPlanService;
    private readonly IActivityService _activityService;
    private readonly ILiveService _liveService;
    private readonly IExceptionHandlerService _exceptionHandlerService;
    private readonly ILogger<PhotoService> _logger;
    private readonly IAppStateManager _appStateManager;
    /// <summary>
    /// Live purge-query subscription. StartWatchingForProcessedBlobPhotos sets it, and
    /// StopWatchingForProcessedBlobPhotos disposes it and clears it along with the two watch fields
    /// below.
    /// </summary>
    private IDisposable? _subscriptionForBlobPhotosThatNeedToBePurged;
    /// <summary>
    /// Market and user of the current watch. The purge callback reads them for logging, and the
    /// market-change handler checks the old market against the market stored here.
    /// </summary>
    private int? _marketIdWatch;
    private User? _userWatch;

    public PhotoService(IPhotoRepository photoRepository,
                        IMarketPlanService marketPlanService,
                        IActivityService activityService,
                        ILiveService liveService,
                        IExceptionHandlerService exceptionHandlerService,
                        ILogger<PhotoService> logger,
                        IAppStateManager appStateManager,
                        IDataSourceManager dataSourceManager,
                        ISyncService syncService)
    {
        _photoRepository = photoRepository;
        _marketPlanService = marketPlanService;
        _activityService = activityService;
        _liveService = liveService;
        _exceptionHandlerService = exceptionHandlerService;
        _logger = logger;
        _appStateManager = appStateManager;

        // The data source manager and sync service are not stored in fields; they are only handed
        // on to this call.
        InitializePhotoReplication(dataSourceManager, syncService);
    }

    public IEnumerable<IPhotoDataModel> GetPhoto(string profileId, int marketId, string photoId, bool includeDeleted = false)
    {
        return _photoRepository.GetPhoto(profileId, marketId, photoId, includeDeleted);
    }

    /// <summary>
    /// Returns the new photo's ID. Each step needs the ID from the step before: the market plan
    /// item ID links the Photo row, and the photo ID links the BlobPhoto row. An empty ID at any
    /// step throws InvalidDataException and stops the chain before the later writes, but rows
    /// written by earlier steps are not undone here.
    /// </summary>
    public string SavePhoto(string profileId, byte[] imageBytes, int marketId, string exhibitorId, string localPhotoId)
    {
        var marketPlanItemId = _marketPlanService.AddExhibitorToMarketPlan(profileId, marketId, exhibitorId);

        if (string.IsNullOrEmpty(marketPlanItemId))
        {
            throw new InvalidDataException($"{nameof(_marketPlanService.AddExhibitorToMarketPlan)} returned a null or empty marketPlanItemId");
        }

        var photoId = _photoRepository.SavePhoto(new Photo()
                                                 {
                                                     marketId = marketId,
                                                     profileId = profileId,
                                                     localId = localPhotoId,
                                                     marketPlanItem_id = marketPlanItemId,
                                                     note = string.Empty
                                                 });

        if (string.IsNullOrEmpty(photoId))
        {
            throw new InvalidDataException($"Got back a null or empty {nameof(photoId)}");
        }

        // Each blob gets a fresh random GUID string as its token.
        var blobPhotoId = _photoRepository.SaveBlobPhoto(new BlobPhoto()
                                                         {
                                                             blob = imageBytes,
                                                             photo_id = photoId,
                                                             token = Guid.NewGuid().ToString()
                                                         });

        if (string.IsNullOrEmpty(blobPhotoId))
        {
            throw new InvalidDataException($"Got back a null or empty {nameof(blobPhotoId)}");
        }

        // The activity is recorded only after both writes succeed, and it carries the photo ID as
        // its reference.
        _activityService.CreateActivity(profileId, marketId, marketPlanItemId, ActivityType.PhotoCaptured, photoId);

        return photoId;
    }

    public void DeleteBlobPhoto<TBlobPhoto>(TBlobPhoto blobPhoto)
        where TBlobPhoto : BlobPhoto
    {
        _photoRepository.DeleteBlobPhoto(blobPhoto);
    }

    public void DeletePhoto<TPhoto>(TPhoto photo)
        where TPhoto : Photo
    {
        _photoRepository.DeletePhoto(photo);
    }

    /// <summary>
    /// This overload saves a caller-built Photo as given, skipping the market plan, blob and
    /// activity steps of the other SavePhoto.
    /// </summary>
    public string SavePhoto<TPhoto>(TPhoto photo)
        where TPhoto : Photo
    {
        return _photoRepository.SavePhoto(photo);
    }

    /// <summary>
    /// Stopping when the app pauses does no harm if no watch is running, because the stop method
    /// does nothing in that case.
    /// </summary>
    private void Pausing(object? sender, EventArgs e)
    {
        StopWatchingForProcessedBlobPhotos();
    }

    /// <summary>
    /// Restarts the watch only if the app state has both a user and a selected market; otherwise
    /// the watch stays stopped.
    /// </summary>
    private void Resumed(object? sender, EventArgs e)
    {
        var appState = _appStateManager.AppState;

        if (appState?.User is not null
            && appState.NavigationRoute?.SelectedMarketId is not null)
        {
            StartWatchingForProcessedBlobPhotos(_appStateManager.AppState!.User!,
                                                _appStateManager.AppState!.NavigationRoute!.SelectedMarketId!.Value);
        }
    }

    /// <summary>
    /// Stops the old watch before starting the new one, because the start throws if any watch field
    /// is still set. When there was an old market, it must match the watched market: a null watch
    /// throws ArgumentNullException and a different ID throws ArgumentOutOfRangeException. Example:
    /// if the old market is 5, the new market is 7 and the watch is on 5, the check passes, the
    /// watch stops, and a watch on 7 starts if a user is present.
    /// </summary>
    private void AppStateManagerOnSelectedMarketChanged(SelectedMarketChangedEventArgs args)
    {
        if (args.OldSelectedMarketId is not null)
        {
            ArgumentNullException.ThrowIfNull(_marketIdWatch);
            ArgumentOutOfRangeException.ThrowIfNotEqual(args.OldSelectedMarketId!.Value, _marketIdWatch!.Value);
            StopWatchingForProcessedBlobPhotos();
        }

        // A change to no market, or a change with no user, leaves the watch stopped.
        if (args is { User: not null, NewSelectedMarketId: not null })
        {
            StartWatchingForProcessedBlobPhotos(args.User!,
                                                args.NewSelectedMarketId!.Value);
        }
    }

    /// <summary>
    /// Preconditions: a non-null user and no active watch. Any leftover watch field makes this
    /// throw ArgumentException instead of replacing the existing subscription.
    /// </summary>
    private void StartWatchingForProcessedBlobPhotos(User user, int marketId)
    {
        ArgumentNullException.ThrowIfNull(user);

        if (_subscriptionForBlobPhotosThatNeedToBePurged is not null)
        {
            throw new ArgumentException("Unexpected scenario: value is not null.", nameof(_subscriptionForBlobPhotosThatNeedToBePurged));
        }

        if (_marketIdWatch is not null)
        {
            throw new ArgumentException("Unexpected scenario: value is not null.", nameof(_marketIdWatch));
        }

        if (_userWatch is not null)
        {
            throw new ArgumentException("Unexpected scenario: value is not null.", nameof(_userWatch));
        }

        _logger.LogStartWatchingForProcessedBlobPhotos(marketId, user);

        // These are set before subscribing, since the callback reads both fields when it logs.
        _marketIdWatch = marketId;
        _userWatch = user;

        // HandleThrownException is also handed to the live service alongside the callback, so
        // errors from both paths reach the same exception handler service.
        _subscriptionForBlobPhotosThatNeedToBePurged =
            _liveService.SubscribeToQueryResultsChanges(_photoRepository.GetBlobPhotosThatNeedToBePurged(user),
                                                        (_,
                                                         args) =>
                                                        {
                                                            try
                                                            {
                                                                var photosToSave = new List<Photo>();
                                                                var blobPhotoIdsToDelete = new List<string>();

                                                                // Every item must have a photo with both a blob ID
                                                                // and a URL, plus its blob row. The first item that
                                                                // fails these checks throws, and the catch passes
                                                                // the error to the handler before anything is purged
                                                                // or saved.
                                                                foreach (var itemReadyForPurge in args.NewResults)
                                                                {
                                                                    ArgumentNullException.ThrowIfNull(itemReadyForPurge);
                                                                    ArgumentNullException.ThrowIfNull(itemReadyForPurge.Photo);
                                                                    ArgumentException.ThrowIfNullOrEmpty(itemReadyForPurge.Photo.blobPhoto_id);
                                                                    ArgumentException.ThrowIfNullOrEmpty(itemReadyForPurge.Photo.url);
                                                                    ArgumentNullException.ThrowIfNull(itemReadyForPurge.BlobPhoto);

                                                                    blobPhotoIdsToDelete.Add(itemReadyForPurge.BlobPhoto.MetaId);

                                                                    // Clearing blobPhoto_id unlinks the photo from the
                                                                    // blob that is about to be purged; the URL checked
                                                                    // above is left in place.
                                                                    itemReadyForPurge.Photo.blobPhoto_id = null;
                                                                    photosToSave.Add(itemReadyForPurge.Photo);
                                                                }

                                                                // Blobs are purged before the unlinked photos are
                                                                // saved, so if the purge throws, the stored photos
                                                                // are not updated.
                                                                if (blobPhotoIdsToDelete.Count > 0)
                                                                {
                                                                    _photoRepository.PurgeBlobPhotos(blobPhotoIdsToDelete);
                                                                    _logger.LogPurgedBlobPhotos(blobPhotoIdsToDelete.ToArray(), _marketIdWatch!.Value, _userWatch!.Id);
                                                                }

                                                                // Both lists gain one entry per item, so this branch
                                                                // runs exactly when the purge did; an empty result
                                                                // set does nothing.
                                                                if (photosToSave.Count > 0)
                                                                {
                                                                    _photoRepository.SavePhotos(photosToSave);
                                                                    _logger.LogRemovedBlobPhotoIdFromPhotos(photosToSave.Select(p => p.MetaId).ToArray(),
                                                                                                            _marketIdWatch!.Value,
                                                                                                            _userWatch!.Id);
                                                                }
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                // Exceptions are caught inside the callback and
                                                                // passed to the exception handler service instead of
                                                                // propagating to the live service.
                                                                HandleThrownException(this,
                                                                                      ex);
                                                            }
                                                        },
                                                        HandleThrownException);
    }

    private void HandleThrownException(object? sender, Exception e)
    {
        _exceptionHandlerService.HandleThrownException(e);
    }

    /// <summary>
    /// Does nothing when no subscription exists, so calling it twice or before any start does no
    /// harm. Otherwise it logs, disposes the subscription and clears all three watch fields.
    /// </summary>
    private void StopWatchingForProcessedBlobPhotos()
    {
        if (_subscriptionForBlobPhotosThatNeedToBePurged is not null)
        {
            _logger.LogStopWatchingForProcessedBlobPhotos(_marketIdWatch!.Value, _userWatch);

            _subscriptionForBlobPhotosThatNeedToBePurged?.Dispose();
            _subscriptionForBlobPhotosThatNeedToBePurged = null;

            _marketIdWatch = null;
            _userWatch = null;
        }
    }
}
