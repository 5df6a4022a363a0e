/*
 * Flattens a scan-and-go data model, made of a market and an optional registration, into
 * display-ready properties and a QR payload. The parameterless constructor leaves everything empty
 * until Update is called, and each Update call overwrites every field.
 */
using OblaDor.Maui.Infrastructure.Data.Models;
using Microsoft.Extensions.Logging;

namespace OblaDor.Maui.Models;

public class ScanAndGoPopupModel
{
    private DateTimeOffset? fromDate;
    public string? FullName { get; set; }
    public string? EventCode { get; set; }

    /// <summary>
    /// Reads as default(DateTimeOffset) (year 1, zero offset) while no market date has been set.
    /// </summary>
    public DateTimeOffset FromDate => fromDate ?? default;

    public string? ChannelName { get; set; }
    public string? Season { get; set; }
    public bool IsUserRegistered { get; set; }
    public string? BadgeId { get; set; }
    public string? AccountName { get; set; }
    public string? AccountLocation { get; set; }
    public string? RegistrationLink { get; set; }
    public string? QrCodeContent { get; set; }

    public ScanAndGoPopupModel()
    {
        
    }
    public ScanAndGoPopupModel(ScanAndGoPopupDataModel dataModel)
    {
        Update(dataModel);
    }

    public void Update(ScanAndGoPopupDataModel dataModel)
    {
        // C# concatenation treats null as empty, so with no registration this yields a single
        // space rather than null.
        FullName = dataModel.Registration?.firstName + " " + dataModel.Registration?.lastName;
        EventCode = dataModel.Market?.eventCode;
        fromDate = dataModel.Market?.fromDate;
        ChannelName = dataModel.Market?.channel?.channelName;
        Season = dataModel.Market?.season;
        IsUserRegistered = dataModel.Registration != null;
        BadgeId = dataModel.Registration?.badgeId;
        AccountName = dataModel.Registration?.accountName;
        AccountLocation = dataModel.Registration?.userCity + " " + dataModel.Registration?.postalCode;
        RegistrationLink = dataModel.Market?.registrationLink; 

        // Null parts join as empty strings, so with no registration and event code "E1" the result
        // is "$E1$$$"; the field order is badge, event, first name, last name, account.
        QrCodeContent = string.Join("$", 
            dataModel.Registration?.badgeId, 
            dataModel.Market?.eventCode, 
            dataModel.Registration?.firstName,
            dataModel.Registration?.lastName,
            dataModel.Registration?.accountName);
    }
}
