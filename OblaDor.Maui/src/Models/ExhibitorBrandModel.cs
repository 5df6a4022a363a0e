using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Models;

public class ExhibitorBrandModel
{
    public string BrandName { get; set; }
    public string ExhibitorId { get; set; }
    public string BrandId { get; set; }

    public ExhibitorBrandModel(IExhibitorBrandDataModel exhibitorBrandDataModel)
    {
        // Both references are checked before any field is read, so a missing brand or exhibitor
        // throws ArgumentNullException.
        ArgumentNullException.ThrowIfNull(exhibitorBrandDataModel.Brand);
        ArgumentNullException.ThrowIfNull(exhibitorBrandDataModel.Exhibitor);

        BrandName = exhibitorBrandDataModel.Brand.name ;
        BrandId = exhibitorBrandDataModel.Brand.MetaId;
        ExhibitorId = exhibitorBrandDataModel.Exhibitor.MetaId;
    }

    public override string ToString()
    {
        // A null name prints as the text "null".
        return BrandName ?? "null";
    }
}
