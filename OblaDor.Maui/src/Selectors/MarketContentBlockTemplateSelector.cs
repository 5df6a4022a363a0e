/*
 * Chooses a DataTemplate for each market content block by switching on the block's Type. The six
 * template properties must be set before MAUI calls OnSelectTemplate, because a missing template
 * for the matched case throws ArgumentException instead of returning null.
 */
namespace OblaDor.Maui.Selectors;


using Models;

using OblaDor.Maui.Application.Models;

public class MarketContentBlockTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Returned for any Type value outside the five cases in the switch.
    /// </summary>
    public DataTemplate DefaultTemplate { set; get; }

    public DataTemplate MarketPlansTemplate { get; set; }

    public DataTemplate IconPresetsTemplate { get; set; }

    public DataTemplate BigImageTemplate { get; set; }

    public DataTemplate FeaturedContentTemplate { get; set; }

    public DataTemplate MarketPlanCtaTemplate { get; set; }

    /// <summary>
    /// Called per item as the list renders, so any exception here surfaces while that item is being
    /// laid out.
    /// </summary>
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // Anything other than a content block model throws; a null item throws
        // NullReferenceException while building the message.
        if (item is not MarketContentBlockModel marketContentBlockModel)
        {
            throw new ArgumentException($"Type: {item.GetType().Name} is invalid.", nameof(item));
        }

        // Each known block type requires its own template and throws when it is unset instead of
        // falling back to the default.
        switch (marketContentBlockModel.Type)
        {
            // Example: a block whose Type is MarketPlan returns MarketPlansTemplate. The property
            // name is plural, unlike the enum member.
            case MarketContentBlockType.MarketPlan:
                if (MarketPlansTemplate == null)
                {
                    // These messages carry no parameter name, since the fault is selector
                    // configuration rather than the item argument.
                    throw new ArgumentException("MarketPlansTemplate is not set.");
                }

                return MarketPlansTemplate;

            case MarketContentBlockType.IconPresets:
                if (IconPresetsTemplate == null)
                {
                    throw new ArgumentException("IconPresetsTemplate is not set.");
                }

                return IconPresetsTemplate;

            case MarketContentBlockType.BigImage:
                if (BigImageTemplate == null)
                {
                    throw new ArgumentException("BigImageTemplate is not set.");
                }

                return BigImageTemplate;

            case MarketContentBlockType.FeaturedContent:
                if (FeaturedContentTemplate == null)
                {
                    throw new ArgumentException("FeaturedContentTemplate is not set.");
                }

                return FeaturedContentTemplate;

            case MarketContentBlockType.MarketPlanCta:
                if (MarketPlanCtaTemplate == null)
                {
                    throw new ArgumentException("MarketPlanCtaTemplate is not set.");
                }

                return MarketPlanCtaTemplate;
        }

        // The default is used only for block types not handled above.
        if (DefaultTemplate == null)
        {
            // Reached only when the switch matched nothing, so an unset default fails only for
            // unlisted block types.
            throw new ArgumentException("DefaultTemplate is not set.");
        }

        return DefaultTemplate;
    }
}
