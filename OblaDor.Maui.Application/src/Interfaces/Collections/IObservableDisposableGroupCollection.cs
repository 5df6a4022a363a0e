/*
 * An observable, disposable collection whose elements are grouped lists of groupable models, built
 * from deserializable data models.
 */
using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Application.Interfaces.Collections;

public interface IObservableDisposableGroupCollection<TDataModelDeserializable, TModel, TGroupedList>
    : IObservableDisposableCollection<TGroupedList>
    where TDataModelDeserializable : class, IDataModelDeserializable
    where TModel : class, IGroupable
    where TGroupedList : class, IGroupedList<TModel>
{
    /// <summary>
    /// Finds the group at a scroll position from the item height, item spacing and group spacing,
    /// all measured in the same units as the offset.
    /// </summary>
    TGroupedList GetGroupForVerticalOffset(
        double itemTemplateHeight,
        double itemSpacingHeight,
        double groupSpacingHeight,
        double actualVerticalOffset);
}
