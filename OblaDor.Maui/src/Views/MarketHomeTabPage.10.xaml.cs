using System.Runtime.CompilerServices;
using OblaDor.Maui.Models;
using OblaDor.Maui.Models.Interfaces;
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Toolkit.OTPInput;
using ApplicationSizes = OblaDor.Maui.Application.Controls.Constants.ApplicationSizes;

namespace OblaDor.Maui.Views;

public partial class MarketHomeTabPage : BaseMarketTabContentPage<MarketHomeTabViewModel>
{}
