/*
 * Declares a lookup of the filter definitions for one market, by id.
 */
using OblaDor.Maui.Infrastructure.Data.Models;

namespace OblaDor.Maui.Infrastructure.Interfaces;

public interface IFilterRepository
{
    IEnumerable<FilterDataModel> GetFilters(int marketId);
}
