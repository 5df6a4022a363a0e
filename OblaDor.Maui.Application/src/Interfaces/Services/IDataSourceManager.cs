/*
 * Named data source with async initialization, pause and resume, and events for pausing and
 * resumed.
 */
namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IDataSourceManager
{
    string DatabaseName { get; }
    Task InitializeAsync();
    void Pause();
    void Resume();
    event EventHandler Pausing;
    event EventHandler Resumed;
}
