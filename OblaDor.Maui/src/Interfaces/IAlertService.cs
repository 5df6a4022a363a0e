/*
 * Declares alerts and confirmations in two forms: awaitable ones that return the choice as
 * Task<bool>, and ones that pass the choice to a callback.
 */
using System;
using System.Threading.Tasks;

namespace OblaDor.Maui.Interfaces;

public interface IAlertService
{
    Task ShowAlertAsync(string title, string message, string cancel = "OK");
    Task<bool> ShowConfirmationAsync(string title, string message, string accept = "Yes", string cancel = "No");

    void ShowAlert(string title, string message, string cancel = "OK");
    void ShowConfirmation(string title, string message, Action<bool> callback, string accept = "Yes", string cancel = "No");
}
