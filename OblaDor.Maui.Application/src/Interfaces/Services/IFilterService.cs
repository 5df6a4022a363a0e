/*
 * Returns FilterData for a market, where IFilterRepository returns filter data models instead.
 */
using OblaDor.Maui.Application.Models;

namespace OblaDor.Maui.Application.Interfaces.Services;

public interface IFilterService
{
    IEnumerable<FilterData> GetFilters(int marketId);
}
