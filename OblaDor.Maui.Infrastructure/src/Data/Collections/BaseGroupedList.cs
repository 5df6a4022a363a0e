/*
 * A List<T> that admits a member only when the member's group hash code equals the one the
 * subclass reports.
 */
namespace OblaDor.Maui.Infrastructure.Data.Collections
{
    public abstract class BaseGroupedList<T> : List<T>, IGroupedList<T> where T : IGroupable
    {
        public abstract int GetGroupHashCode();

        public bool CanAddAsMember(T model)
        {
            return model.GetGroupHashCode() == GetGroupHashCode();
        }

        public void AddMember(T model)
        {
            if (!CanAddAsMember(model))
            {
                // Only AddMember enforces this check; the inherited Add accepts any item.
                throw new InvalidOperationException("Attempt to add an item that doesn't belong to this group.");
            }

            Add(model);
        }
    }
}
