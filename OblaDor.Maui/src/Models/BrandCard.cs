/*
 * Builds a bindable card for one brand shown by an exhibitor, copying all values from a
 * brand-detail data model once in the constructor. The constructor throws if the exhibitor, the
 * brand or the brand's market id is missing. The upper-cased first letter of the brand name is
 * exposed and also serves as the grouping hash. Only HasMarketPlan raises change notifications.
 */
using OblaDor.Maui.Application.Interfaces.Collections;
using OblaDor.Maui.Application.Interfaces.Data;
using OblaDor.Maui.Core.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using static System.ArgumentNullException;
using static System.Char;

namespace OblaDor.Maui.Models;

public partial class BrandCard : ObservableObject, IGroupable
{
    /// <summary>
    /// The toolkit generates a public HasMarketPlan property from this field.
    /// </summary>
    [ObservableProperty]
    private bool _hasMarketPlan;

    public int MarketId { get; set; }

    public string BrandId { get; set; }

    public string BrandLogo { get; set; }

    public string BrandName { get; set; }

    public bool IsExhibitorBrand { get; set; }

    public string ExhibitorId { get; set; }

    public string ExhibitorName { get; set; }

    public string ShownByExhibitorName { get; set; }

    public Showroom[] ExhibitorShowrooms { get; set; }

    public string? MarketPlanItemId { get; set; }

    public bool? NewToMarket { get; set; }

    public bool? ShowSpecials { get; set; }

    /// <summary>
    /// Null for a null or empty name; for example, "acme" gives 'A'.
    /// </summary>
    public char? FirstCharacterOfBrandName
    {
        get
        {
            if (BrandName == null)
            {
                return null;
            }
            return BrandName.Length > 0 ? ToUpper(BrandName[0]) : null;
        }
    }

    public BrandCard(IBrandDetailDataModel dataModel)
    {
        ThrowIfNull(dataModel.Exhibitor);
        ThrowIfNull(dataModel.Brand);
        ThrowIfNull(dataModel.Brand.marketId);

        MarketId = dataModel.Brand.marketId.Value;
        BrandId = dataModel.Brand.MetaId;
        BrandLogo = dataModel.Brand.logo;
        BrandName = dataModel.Brand.name;
        IsExhibitorBrand = dataModel.Brand.isExhibitorBrand ?? false;
        ExhibitorId = dataModel.Exhibitor.MetaId;
        ExhibitorName = dataModel.Exhibitor.name;
        // Brands that are not the exhibitor's own name the exhibitor showing them; exhibitor
        // brands get null.
        ShownByExhibitorName = dataModel.Brand.isExhibitorBrand ?? false ? null : dataModel.Exhibitor.name;
        ExhibitorShowrooms = dataModel.Exhibitor.showrooms;
        HasMarketPlan = dataModel.MarketPlanItem != null;
        MarketPlanItemId = dataModel.MarketPlanItem?.MetaId;
        NewToMarket = dataModel.Brand.newToMarket;
        // False, never null, when the array is null or empty.
        ShowSpecials = dataModel.Exhibitor.showSpecials is { Length: > 0 };
    }

    public override string ToString()
    {
        return $"Exhibitor: {ExhibitorName} Brand: {BrandName}";
    }

    public int GetGroupHashCode()
    {
        // Null or empty names all share group hash 0.
        return FirstCharacterOfBrandName?.GetHashCode() ?? 0;
    }
}
