/*
 * Contract for persisting Activity records; Save takes one activity and returns a string.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Interfaces
{
    public interface IActivityRepository
    {
        string Save(Activity activity);
    }
}
