using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Services
{
    // Inside OblaDor.Maui.*, a bare Application would be the OblaDor.Maui.Application namespace.
    using Application = Microsoft.Maui.Controls.Application;

    /// <summary>
    /// Shows alerts and confirmations on the page of the first window of the running application.
    /// Both methods throw ArgumentNullException when Application.Current is null.
    /// </summary>
    public class AlertService : IAlertService
    {
        private readonly IExceptionHandlerService _exceptionHandlerService;

        /// <summary>
        /// Injected but never read by the shown methods.
        /// </summary>
        private readonly ILogger<AlertService> _logger;

        public AlertService(IExceptionHandlerService exceptionHandlerService, ILogger<AlertService> logger)
        {
            _exceptionHandlerService = exceptionHandlerService;
            _logger = logger;
        }

        public Task ShowAlertAsync(string title, string message, string cancel = "OK") =>
            Application.Current == null
                ? throw new ArgumentNullException(nameof(Application.Current))
                : Application.Current.Windows[0].Page.DisplayAlert(title, message, cancel);

        /// <summary>
        /// Returns true when the accept button is chosen and false when the cancel button is
        /// chosen.
        /// </summary>
        public async Task<bool> ShowConfirmationAsync(string title, string message, string accept = "Yes",
            string cancel = "No") =>
            Application.Current == null
                ? throw new ArgumentNullException(nameof(Application.Current))
                : await Application.Current.Windows[0].Page.DisplayAlert(title, message, accept, cancel);

        /// <summary>
        /// Shows the alert on the main thread without waiting for it; a failure goes to the exception
        /// handler.
        /// </summary>
        public void ShowAlert(string title, string message, string cancel = "OK") =>
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await ShowAlertAsync(title, message, cancel);
                }
                catch (Exception e)
                {
                    _exceptionHandlerService.HandleThrownException(e);
                }
            });

        /// <summary>
        /// Shows the confirmation on the main thread and passes the answer (true for accept) to the
        /// callback.
        /// </summary>
        public void ShowConfirmation(string title, string message, Action<bool> callback, string accept = "Yes",
            string cancel = "No") =>
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    callback(await ShowConfirmationAsync(title, message, accept, cancel));
                }
                catch (Exception e)
                {
                    _exceptionHandlerService.HandleThrownException(e);
                }
            });
    }
}
