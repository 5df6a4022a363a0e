/*
 * Exposes a hash code that decides which group an item belongs to.
 */
namespace OblaDor.Maui.Infrastructure.Data.Collections
{
    public interface IGroupable
    {
        int GetGroupHashCode();
    }
}
