/*
 * Wraps the sync service resolved from the container, raising Pausing or Resumed before forwarding
 * pause and resume to it.
 */
using OblaDor.Maui.Application.Interfaces.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace OblaDor.Maui.Infrastructure.Services;

public class DataSourceManager : IDataSourceManager
{
	private readonly IServiceProvider _serviceProvider;
	/// <summary>
	/// Null until InitializeAsync runs; until then DatabaseName is null and Pause and Resume only
	/// raise their events.
	/// </summary>
	private ISyncService _syncService;

	public string DatabaseName => _syncService?.DatabaseName;

	public event EventHandler Pausing;
	public event EventHandler Resumed;

	public DataSourceManager(IServiceProvider serviceProvider)
	{
		_serviceProvider = serviceProvider;
	}

	public async Task InitializeAsync()
	{
		// Get the sync service from the service provider
		_syncService = _serviceProvider.GetRequiredService<ISyncService>();		
	}

	public void Pause()
	{
		Pausing?.Invoke(this, EventArgs.Empty);
		// Blocks the caller until the sync service finishes pausing.
		_syncService?.PauseAsync().Wait();
	}

	public void Resume()
	{
		Resumed?.Invoke(this, EventArgs.Empty);
		_syncService?.Resume();
	}
}
