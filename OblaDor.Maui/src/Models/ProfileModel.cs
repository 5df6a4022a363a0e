/*
 * Profile summary taken from the registration data of an IProfileDataModel.
 */
using OblaDor.Maui.Application.Interfaces.Data;

namespace OblaDor.Maui.Models
{
	public class ProfileModel
	{
		public string AccountName { get; set; }

		public bool IsUserRegistered { get; set; }

		public ProfileModel()
		{
		}

		public ProfileModel(IProfileDataModel dataModel)
		{
			Update(dataModel);
		}

		public void Update(IProfileDataModel dataModel)
		{
			AccountName = dataModel.Registration?.accountName;
			// A registration counts as present even when its accountName is null.
			IsUserRegistered = dataModel.Registration is not null;
		}
	}
}
