/*
 * Chooses the see-all template for see-all plan cards and the default template for the rest. An
 * item of any other type throws, and so does a card whose template property was never assigned.
 */
namespace OblaDor.Maui.Selectors;

using Models;

public class MarketPlanItemCardViewSelector : DataTemplateSelector
{
    public DataTemplate DefaultTemplate { set; get; }

    public DataTemplate SeeAllTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // A null item also ends up here, and building the message then fails on item.GetType().
        if (item is not MarketPlanItemCard card)
        {
            throw new ArgumentException($"Type: {item.GetType().Name} is invalid.", nameof(item));
        }

        if (card.IsSeeAll)
        {
            if (SeeAllTemplate == null)
            {
                throw new ArgumentException("SeeAllTemplate is not set.");
            }

            return SeeAllTemplate;
        }

        if (DefaultTemplate == null)
        {
            throw new ArgumentException("DefaultTemplate is not set.");
        }

        return DefaultTemplate;
    }
}
