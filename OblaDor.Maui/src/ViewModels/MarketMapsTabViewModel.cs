/*
 * Holds a callback field the maps page subscribes to; invoking it with a channel name requests a
 * map.
 */
using OblaDor.Maui.Application.Enums;
using CommunityToolkit.Mvvm.Input;

namespace OblaDor.Maui.ViewModels
{
	public partial class MarketMapsTabViewModel : BaseMarketPageModel
	{
		public MarketMapsTabViewModel()
		{
			
			
		}


        public delegate void AndroidMapRequestHandler(string property);
        public  AndroidMapRequestHandler? AndroidMapRequestCreated;
		
		
	}

}
