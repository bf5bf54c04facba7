/*
 * Lists devices in the user's locations page by page. The constructor creates a lazy list with
 * page size 15 and LoadPage as its page loader, and each navigation to the page refreshes it.
 * LoadPage requests the given page with true as the third argument and returns the devices as
 * plain objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Common.Xamarin;
using Common.Xamarin.UserDialogs;
using Common.Xamarin.Utils;
using Common.Xamarin.Views.LazyList;
using Refit;
using BridaRa.Services;
using Xamarin.Forms;

namespace BridaRa.ViewModels
{
	public class DevicesPageViewModel : BaseViewModel
	{
		private readonly IDataService _dataService;
		private readonly IUserDialogs _userDialogs;

		public DevicesPageViewModel(IDataService dataService, IUserDialogs userDialogs)
		{
			_dataService = dataService;
			_userDialogs = userDialogs;

			LazyCollection = new LazyListCollection(15, LoadPage);
		}

		public LazyListCollection LazyCollection { get; }

		public override async void OnNavigatedTo()
		{
			base.OnNavigatedTo();

			await LazyCollection.RefreshAsync();
		}

		private async Task<IList<object>> LoadPage(int pageSize, int pageIndex)
		{
			var result = new List<object>();
			await _userDialogs.HandleRequestsAsync(RequestLoadingIndicator.Show, async () =>
			{
				var devices = await _dataService.GetDevicesInUserLocations(pageSize, pageIndex, true);
				// If HandleRequestsAsync completes without this line running, the empty list
				// created above is returned.
				result = devices.Cast<object>().ToList();
			});

			return result;
		}
	}
}
