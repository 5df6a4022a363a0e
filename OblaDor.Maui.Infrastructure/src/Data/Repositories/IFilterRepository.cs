/*
 * Defines a contract that returns filter data models for a user and market id.
 */
using OblaDor.Maui.Core.Models;
using OblaDor.Maui.Infrastructure.Data.Models;

namespace OblaDor.Maui.Infrastructure.Data.Repositories;

public interface IFilterRepository
{
  IEnumerable<FilterDataModel> GetFilters(User user, int marketId);
}
