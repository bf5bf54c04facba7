/*
 * Shows one device setting, with its view model set as binding context before the XAML controls
 * are built.
 */
using Common.Xamarin.Device.Setting;
using BridaRa;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChannelAliasView
	{
		public ChannelAliasView(DeviceSettingViewModel viewModel)
		{
			BindingContext = viewModel;
			InitializeComponent();
		}
	}
}
