/*
 * Entity for a photo record tied by string ids to a market, a profile, a market plan item and
 * blobPhoto_id, with a local id, a note and a url. Every field is a string or an int?, so the copy
 * constructor gives an independent copy.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Photo : Entity
    {
        public int? marketId                { get; set; }
        public string? profileId            { get; set; }
        public string? blobPhoto_id         { get; set; }
        public string? localId              { get; set; }
        public string? marketPlanItem_id    { get; set; }
        public string? note                 { get; set; }
        public string? url                 { get; set; }

        public Photo()
        {   
        }

        // Copy constructor
        public Photo(Photo photo) : base(photo)
        {   
            marketId             = photo.marketId;
            profileId         = photo.profileId;
            blobPhoto_id         = photo.blobPhoto_id;
            localId           = photo.localId;
            marketPlanItem_id = photo.marketPlanItem_id;
            note              = photo.note;
            url              = photo.url;
        }
    }
}
