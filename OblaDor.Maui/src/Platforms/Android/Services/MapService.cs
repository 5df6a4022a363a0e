namespace OblaDor.Maui.Platforms.Android.Services;

using Interfaces;

public partial class MapService : IMapService
{
}
