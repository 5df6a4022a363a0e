/*
 * Holds only construction wiring: it passes the logger, data source manager and alert service to
 * BasePageModel and keeps the navigation service in a field. It defines no commands or properties
 * of its own.
 */
using OblaDor.Maui.Application.Common;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Application.Interfaces.Services;
using OblaDor.Maui.Application.Models;
using OblaDor.Maui.Core.Enums;
using OblaDor.Maui.Interfaces;
using OblaDor.Maui.Models;
using OblaDor.Maui.Resources.Localizations;
using OblaDor.Maui.Views;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.ViewModels
{
    public class MarketPlanAddPageModel : BasePageModel
    {
        #region Variables

        private readonly IAppNavigation _appNavigation;

        #endregion

        public MarketPlanAddPageModel(
            ILogger<MarketPlanAddPageModel> logger,
            IDataSourceManager dataSourceManager,
            IAlertService alertService,
            IAppNavigation appNavigation)
            : base(logger, dataSourceManager, alertService)
        {
            _appNavigation = appNavigation;
        }
    }
}
