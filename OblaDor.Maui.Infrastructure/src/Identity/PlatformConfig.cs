/*
 * Process-wide single instance holding an untyped parent window reference.
 */
namespace OblaDor.Maui.Infrastructure.Identity;

public class PlatformConfig
{
    private PlatformConfig() { }

    public static PlatformConfig Instance { get; } = new();

    public object? ParentWindow { get; set; }
}
