/*
 * Builds a tab per page the supplied view model exposes and adds a Share toolbar item whose tap
 * runs the view model's report command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BridaRa.ViewModels;
using BridaRa.Helper;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripInfoTabbedPage : TabbedPage
    {
        TripInfoTabbedPageViewModel ViewModel => BindingContext as TripInfoTabbedPageViewModel;


        public TripInfoTabbedPage (TripInfoTabbedPageViewModel vm)
		{
            this.WireViewModel(vm);
            InitializeComponent ();

            // Tabs appear in the same order as vm.Pages.
            foreach (var page in vm.Pages)
                Children.Add(page);

            var actionReport = new ToolbarItem("Share",
           "ic_share_black.png",
           HandleActionReportButton,
           ToolbarItemOrder.Default,
          0)
            {
                AutomationId = "Button_GoToTripReport"
            };

            ToolbarItems.Add(actionReport);
        }

        void HandleActionReportButton()
        {
            // Reads the view model back from BindingContext, so it is null if BindingContext was
            // replaced with another type.
            ViewModel.ReportCommand.Execute(null);
        }
	}
}
