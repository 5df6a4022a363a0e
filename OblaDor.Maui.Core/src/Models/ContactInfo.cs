/*
 * Postal address, email, phone, SMS and social media links for an exhibitor, all held as nullable
 * strings with no format checks. Exhibitor's copy constructor uses the copy constructor here, so
 * each copied exhibitor gets its own ContactInfo.
 */
namespace OblaDor.Maui.Core.Models
{
    public class ContactInfo
    {
        public string? city         { get; set; }
        public string? contactName  { get; set; }
        public string? country      { get; set; }
        public string? email        { get; set; }
        public string? facebookUrl  { get; set; }
        public string? instagramUrl { get; set; }
        public string? pinterestUrl { get; set; }
        public string? postalCode   { get; set; }
        public string? secondaryEmail { get; set; }
        public string? smsNumber    { get; set; }
        public string? snapchatUrl  { get; set; }
        public string? stateProvince    { get; set; }
        public string? streetAddress1   { get; set; }
        public string? streetAddress2   { get; set; }
        public string? telephone    { get; set; }
        public string? twitterUrl   { get; set; }
        public string? youtubeUrl   { get; set; }

        public ContactInfo()
        {
        }

        // Copy constructor
        public ContactInfo(ContactInfo contactInfo)
        {
            // Strings are immutable, so copying each reference is enough for an independent copy.
            // Any property added to this class must also be copied here; otherwise copies will
            // leave it null.
            city            = contactInfo.city;
            contactName     = contactInfo.contactName;
            country         = contactInfo.country;
            email           = contactInfo.email;
            facebookUrl     = contactInfo.facebookUrl;
            instagramUrl    = contactInfo.instagramUrl;
            pinterestUrl    = contactInfo.pinterestUrl;
            postalCode      = contactInfo.postalCode;
            secondaryEmail  = contactInfo.secondaryEmail;
            smsNumber       = contactInfo.smsNumber;
            snapchatUrl     = contactInfo.snapchatUrl;
            stateProvince   = contactInfo.stateProvince;
            streetAddress1  = contactInfo.streetAddress1;
            streetAddress2  = contactInfo.streetAddress2;
            telephone       = contactInfo.telephone;
            twitterUrl      = contactInfo.twitterUrl;
            youtubeUrl      = contactInfo.youtubeUrl;
        }
    }
}
