/*
 * Presents a CbLiteObservableCollection as groups. On each change of the model collection, the
 * full item list is regrouped from scratch and replaces the current groups. Each item joins an
 * existing group that accepts it, checked from the newest group back. Otherwise _getGroup creates
 * a group. Dispose and Unsubscribe delegate to the model collection.
 */
using OblaDor.Maui.Application.Collections;
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Infrastructure.Data.Events;

namespace OblaDor.Maui.Infrastructure.Data.Collections;

public class CbLiteObservableGroupCollection<TDataModelDeserializable, TModel, TGroupedList>
	: BetterObservableCollection<TGroupedList>, IObservableDisposableGroupCollection<TDataModelDeserializable, TModel, TGroupedList>
	where TDataModelDeserializable : class, IDataModelDeserializable
	where TModel : class, IGroupable
    where TGroupedList : class, IGroupedList<TModel>
{
	private readonly CbLiteObservableCollection<TDataModelDeserializable, TModel> _modelCollection;
	private readonly Func<TModel, int, TGroupedList> _getGroup;

	public CbLiteObservableGroupCollection(CbLiteObservableCollection<TDataModelDeserializable, TModel> modelCollection,
		Func<TModel, int, TGroupedList> getGroup)
	{
		ArgumentNullException.ThrowIfNull(modelCollection);

		_modelCollection = modelCollection;
		_getGroup = getGroup;

		_modelCollection.CbLiteObservableCollectionChanged += OnModelCollectionChanged;
	}

	private void OnModelCollectionChanged(object sender, NotifyCbLiteObservableCollectionChangedEventArgs<TModel> e)
	{
		var groupedList = new List<TGroupedList>();
		var added = false;
		var index = 0;
		// When NewItems is null, the current groups stay unchanged.
		if (e.NewItems is not null)
		{
			foreach (var item in e.NewItems)
			{
				added = false;
				// Newest group first: after groups A and B, a later A item is tested against B
				// before A.
				for (var i = groupedList.Count - 1; i >= 0; --i)
				{
					if (groupedList[i].CanAddAsMember(item))
					{
						groupedList[i].AddMember(item);
						added = true;
						break;
					}
				}

				if (!added)
				{
					// The index counts groups created, not items, so the second group gets 1.
					var newGroup = _getGroup(item, index++);
					newGroup.AddMember(item);

					groupedList.Add(newGroup);
				}
			}

			SetRange(groupedList);
		}
	}

	public override void SetRange(IEnumerable<TGroupedList> items)
	{
		// The old groups are disposed before the new ones are set.
		DisposeItems();

		base.SetRange(items);
	}

	private void DisposeItems()
	{
		foreach (var item in Items)
		{
			if (item is IDisposable disposable)
			{
				disposable.Dispose();
			}
		}
	}

	public void Dispose() => _modelCollection.Dispose();

	public void Unsubscribe() => _modelCollection.Unsubscribe() ;
	
	/// <summary>
	/// Each group adds Count*(item+spacing)+groupSpacing, and the first group whose running total
	/// exceeds the offset is returned. With 40+10 per item, groups of 2 and 3 and a spacing of 20,
	/// the totals are 120 and 290, so an offset of 150 gives the second group. Offsets of 0 or
	/// less, or past the end, give null.
	/// </summary>
	public TGroupedList GetGroupForVerticalOffset(double itemTemplateHeight, double itemSpacingHeight, double groupSpacingHeight, double actualVerticalOffset)
	{
		if (actualVerticalOffset <= 0)
			return null;

		var itemHeight = itemTemplateHeight + itemSpacingHeight;
		var totalOffset = 0d;

		foreach (var group in Items)
		{
			totalOffset += group.Count * itemHeight;
			totalOffset += groupSpacingHeight;

			if (totalOffset > actualVerticalOffset)
				return group;
		}

		return null;
	}
}
