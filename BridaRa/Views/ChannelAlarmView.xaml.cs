/*
 * Builds a Grid bound to an IMinMaxSettings view model and attaches number-only hard validation to
 * its min and max entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Xamarin.Extensions;
using Common.Xamarin.Utils;

using Common.Xamarin.MinMaxSettings;

namespace BridaRa.Views
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class ChannelAlarmView : Grid
    {
        public ChannelAlarmView(IMinMaxSettings viewModel)
        {

            BindingContext = viewModel;
            InitializeComponent();

            // Runs after InitializeComponent, because MinEntry and MaxEntry only exist once it has
            // built the XAML.
            MinEntry.ValidationBuilder().WithValidationMode(EntryValidationMode.HardValidation).IsNumber().Save();
            MaxEntry.ValidationBuilder().WithValidationMode(EntryValidationMode.HardValidation).IsNumber().Save();
        }
    }
}
