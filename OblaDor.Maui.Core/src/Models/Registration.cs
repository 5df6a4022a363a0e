/*
 * Entity holding a person's registration: account, badge, event code, name, postal and city data,
 * and a profile id. All fields are strings, so the copy constructor gives an independent copy once
 * the base Entity copy is done. ToString writes the Entity fields followed by every registration
 * field, including names and postal code, so its output carries personal data wherever it is
 * logged.
 */
namespace OblaDor.Maui.Core.Models
{
    public class Registration : Entity
    {
        public string? accountName      { get; set; }
        public string? badgeId          { get; set; }
        public string? eventCode        { get; set; }
        public string? firstName        { get; set; }
        public string? lastName         { get; set; }
        public string? postalCode       { get; set; }
        public string? profileId        { get; set; }
        public string? stateProvince    { get; set; }
        public string? userCity         { get; set; }

        public Registration()
        {   
        }

        // Copy constructor
        public Registration(Registration registration) : base(registration)
        {   
            accountName      = registration.accountName;
            badgeId          = registration.badgeId;
            eventCode        = registration.eventCode;
            firstName        = registration.firstName;
            lastName         = registration.lastName;
            postalCode       = registration.postalCode;
            profileId        = registration.profileId;
            stateProvince    = registration.stateProvince;
            userCity         = registration.userCity;
        }

        public override string ToString()
        {
            return $"{base.ToString()} accountName: {accountName} badgeId: {badgeId} eventCode: {eventCode} firstName: {firstName} lastName: {lastName} postalCode: {postalCode} profileId: {profileId} stateProvince: {stateProvince} userCity: {userCity}";
        }
    }
}
