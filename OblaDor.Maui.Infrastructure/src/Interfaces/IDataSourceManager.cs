namespace OblaDor.Maui.Infrastructure.Interfaces;

public interface IDataSourceManager
{
    /// <summary>
    /// Name of the local database this manager controls.
    /// </summary>
    string DatabaseName { get; }

    /// <summary>
    /// Expected to complete before Pause or Resume are used.
    /// </summary>
    Task InitializeAsync();

    /// <summary>
    /// May be called explicitly from OnSleep lifecycle event of MAUI App and AppDelegate.
    /// </summary>
    void Pause();

    /// <summary>
    /// May be called explicitly from OnResume lifecycle event of MAUI App and AppDelegate.
    /// </summary>
    void Resume();

    /// <summary>
    /// Invoked when this service is either going to pause
    /// </summary>
    event EventHandler Pausing;

    /// <summary>
    /// Invoked when this service has been resumed
    /// </summary>
    event EventHandler Resumed;
}
