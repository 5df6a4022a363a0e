using OblaDor.Maui.Application.Extensions;
using OblaDor.Maui.Application.Interfaces.Services;

namespace OblaDor.Maui.Application.Services;

public partial class PhotoService
{
    /// <summary>
    /// Starts and stops the purge watch with the app's pause, resume and market changes, and starts
    /// the replication that uploads blob photos.
    /// </summary>
    private void InitializePhotoReplication(IDataSourceManager dataSourceManager, ISyncService syncService)
    {
        dataSourceManager.Pausing += Pausing;
        dataSourceManager.Resumed += Resumed;
        _appStateManager.SelectedMarketChanged += AppStateManagerOnSelectedMarketChanged;

        syncService.StartContinuousBuyerBlobPhotosReplicationAsync()
                   .SafeFireAndForgetWithTypeLogging<Task>(nameof(InitializePhotoReplication), _logger,
                                                           e => HandleThrownException(this, e));
    }
}
