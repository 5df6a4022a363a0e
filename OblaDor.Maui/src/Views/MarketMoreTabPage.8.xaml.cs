using OblaDor.Maui.Abstractions;
using OblaDor.Maui.Application.Helpers.Settings.Abstractions;
using OblaDor.Maui.Application.Promos.Abstractions.Services;
using OblaDor.Maui.Application.Promos.Models;
using OblaDor.Maui.Application.Resources.Abstractions;
using OblaDor.Maui.Application.Resources.Culture.Extensions;
using OblaDor.Maui.Controls;
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using OblaDor.Maui.ViewModels.Promos;
using Microsoft.Extensions.Logging;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Controls.Xaml;
using Mindscape.Raygun4Net;
using OblaDor.Maui.Application.Services.Abstractions;
using OblaDor.Maui.Application.Promos.Models.Dtos;
using FFImageLoading.Maui;
using OblaDor.Maui.Application.UseCases.Queries.Models;
using OblaDor.Maui.Application.Features.MarketMore.ViewModels;
using OblaDor.Maui.PromoValidation.ViewModels;

namespace OblaDor.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MarketMoreTabPage : BaseMarketTabContentPage<MarketMoreTabViewModel>
{ }
