using Syncfusion.Maui.Toolkit.Carousel;
using Syncfusion.Maui.Toolkit.EffectsView;
using Syncfusion.Maui.Toolkit.Shimmer;
using Url = System.Web.HttpUtility;
using OblaDor.Maui.Common;
using OblaDor.Maui.Controls;
using OblaDor.Maui.Models;
using OblaDor.Maui.ViewModels;
using CommunityToolkit.Maui.ImageSources;
using CommunityToolkit.Mvvm.Messaging;

namespace OblaDor.Maui.Views;

public partial class ExhibitorProfilePage : BaseContentPage<ExhibitorProfilePageModel>
{
    public ExhibitorProfilePage()
    {
        InitializeComponent();
#if IOS
         Shell.SetPresentationMode(this, PresentationMode.Modal);
#else
        Shell.SetPresentationMode(this, PresentationMode.ModalAnimated);
#endif
    }
}
