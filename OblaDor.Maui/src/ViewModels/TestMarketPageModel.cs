/*
 * Declares a market page view model that adds no state or behavior of its own, so everything it
 * does comes from BaseMarketPageModel.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Core.Services;
using OblaDor.Maui.Infrastructure.Data.Repositories;
using OblaDor.Maui.Infrastructure.Interfaces;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Localization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels;

    public class TestMarketPageModel : BaseMarketPageModel
    {
        /// <summary>
        /// Takes seven services and forwards each one, in the same order, to the base constructor;
        /// the body is empty, so no extra setup happens here.
        /// </summary>
        public TestMarketPageModel(
            ILogger<TestMarketPageModel> logger,
            IDataSourceManager dataSourceManager,
            IAlertService alertService,
            IAppStateManager appStateManager,
            IAppNavigation appNavigation,
            IMarketRepository marketRepository,
            IExceptionHandlerService exceptionHandlerService)
            : base(logger, dataSourceManager, alertService, appStateManager, appNavigation, marketRepository, exceptionHandlerService)
        {

        }
    }
