/*
 * A list of groupable items that checks membership before adding.
 */
namespace OblaDor.Maui.Infrastructure.Data.Collections
{
    public interface IGroupedList<T> : IList<T>, IGroupable where T : IGroupable
    {
        bool CanAddAsMember(T model);
        void AddMember(T model);
    }
}
