/*
 * Picks the data template for an exhibitor tab from the tab's type. Overview, Contact and Specials
 * each map to the template property set for them. Any other tab type, or an item that is not an
 * ExhibitorTab, gets null.
 */
namespace OblaDor.Maui.Selectors;

using Models;

using ViewModels;

public class ExhibitorContentViewTemplateSelector : DataTemplateSelector
{
    public DataTemplate ExhibitorOverviewTemplate { get; set; }

    public DataTemplate ExhibitorContactTemplate { get; set; }

    public DataTemplate SpecialsTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        var bindingContext = (container as Element)?.BindingContext;
        if (item is ExhibitorTab exhibitorTab)
        {
            // Stays null for tab types the switch doesn't handle, so those tabs get no template
            // rather than a fallback.
            DataTemplate template = null;
            switch (exhibitorTab.ExhibitorTabType)
            {
                case ExhibitorProfilePageModel.ExhibitorTabType.Overview:
                    template = ExhibitorOverviewTemplate;
                    break;
                case ExhibitorProfilePageModel.ExhibitorTabType.Contact:
                    template = ExhibitorContactTemplate;
                    break;
                case ExhibitorProfilePageModel.ExhibitorTabType.Specials:
                    template = SpecialsTemplate;
                    break;
                default:
                    break;
            }

            return template;
        }

        return null;
    }
}
