/*
 * Gathers badge and market details for the scan-and-go screen from one IScanAndGoDataModel. Update
 * can be rerun on the same instance, and it sets IsUserRegistered through the generated property
 * so the change raises a notification.
 */
using System;
using OblaDor.Maui.Application.Interfaces.Data;
using CommunityToolkit.Mvvm.ComponentModel;

namespace OblaDor.Maui.Models
{
	public partial class ScanAndGoModel : ObservableObject
	{
		public string FullName { get; set; }

		public string EventCode { get; set; }

		/// <summary>
		/// Returns default(DateTimeOffset) when there is no market or no fromDate.
		/// </summary>
		public DateTimeOffset FromDate => _fromDate ?? default;

		public string ChannelName { get; set; }

		public string Season { get; set; }

		public string BadgeId { get; set; }

		public string AccountName { get; set; }

		public string AccountLocation { get; set; }

		public string RegistrationLink { get; set; }

		public string QrCodeContent { get; set; }

		[ObservableProperty]
		private bool isUserRegistered;

		private DateTimeOffset? _fromDate;


		public ScanAndGoModel()
		{
		}

		public ScanAndGoModel(IScanAndGoDataModel dataModel)
		{
			Update(dataModel);
		}

		public void Update(IScanAndGoDataModel dataModel)
		{
			// Null parts turn into empty text, so a missing registration gives a single space, and
			// "Ann" with a null last name gives "Ann ".
			FullName = $"{dataModel.Registration?.firstName} {dataModel.Registration?.lastName}";
			EventCode = dataModel.Market?.eventCode;
			_fromDate = dataModel.Market?.fromDate;
			ChannelName = dataModel.Market?.channel?.channelName;
			Season = dataModel.Market?.season;
			IsUserRegistered = dataModel.Registration is not null;
			BadgeId = dataModel.Registration?.badgeId;
			AccountName = dataModel.Registration?.accountName;
			AccountLocation = $"{dataModel.Registration?.userCity} {dataModel.Registration?.postalCode}";
			RegistrationLink = dataModel.Market?.registrationLink;
			// Null values join as empty strings, so the result always has five fields and four '$'
			// separators. With no registration and event code "E" it becomes "$E$$$".
			QrCodeContent = string.Join("$", [
				dataModel.Registration?.badgeId,
				dataModel.Market?.eventCode,
				dataModel.Registration?.firstName,
				dataModel.Registration?.lastName,
				dataModel.Registration?.accountName
			]);
		}
	}
}
