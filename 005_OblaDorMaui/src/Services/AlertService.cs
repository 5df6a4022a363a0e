using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Interfaces;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Services
{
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
    }
}
