/*
 * A groupable list of groupable members that can check a model before adding it.
 */
namespace OblaDor.Maui.Application.Interfaces.Collections;

public interface IGroupedList<T>
    : IList<T>, IGroupable
    where T : IGroupable
{
    bool CanAddAsMember(T model);
    void AddMember(T model);
}
