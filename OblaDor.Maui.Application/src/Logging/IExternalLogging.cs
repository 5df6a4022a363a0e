/*
 * Sets and reads the user for external logging, and records breadcrumbs and handled exceptions.
 * The user may be set to null.
 */
using OblaDor.Maui.Core.Models;

namespace OblaDor.Maui.Application.Logging;

public interface IExternalLogging
{
    string GetUser();
    void SetUser(User? user);
    void RecordBreadcrumb(string crumb);
    void RecordHandledException(Exception ex);
}
