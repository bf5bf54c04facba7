/*
 * Builds a tabbed page whose tabs come from the view model's pages, and adds a Share toolbar
 * button that runs the view model's report command.
 */
using BridaRa.Helper;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using XF = Xamarin.Forms;

namespace BridaRa.Views
{
	public partial class DeviceInfoTabbedPage : XF.TabbedPage
	{
		ViewModels.DeviceInfoTabbedPageViewModel ViewModel => BindingContext as ViewModels.DeviceInfoTabbedPageViewModel;

		public DeviceInfoTabbedPage(ViewModels.DeviceInfoTabbedPageViewModel vm)
		{
			this.WireViewModel(vm);
			InitializeComponent();

			// Tabs appear in the same order as vm.Pages.
			foreach (var page in vm.Pages)
				Children.Add(page);

			var btnReport = new XF.ToolbarItem("Share", "ic_share_black.png", HandleActionReportButton, XF.ToolbarItemOrder.Default, 0)
			{
				AutomationId = "Button_GoToDeviceReport"
			};
			ToolbarItems.Add(btnReport);
		}

		void HandleActionReportButton()
		{
			// Reads the current BindingContext rather than the constructor's vm, so the command
			// comes from whatever view model is bound when tapped.
			ViewModel.ReportCommand.Execute(null);
		}
	}
}
