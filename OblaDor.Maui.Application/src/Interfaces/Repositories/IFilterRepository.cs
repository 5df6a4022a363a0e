/*
 * Returns the filter data models defined for a given market id.
 */
using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Application.Interfaces.Repositories;

public interface IFilterRepository
{
    IEnumerable<IFilterDataModel> GetFilters(int marketId);
}
