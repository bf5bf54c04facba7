/*
 * Renders one alias view per device setting model, and rebuilds the child list whenever the
 * bindable DeviceSettings property is assigned a new collection.
 */
using System.Collections.Generic;
using Common.Xamarin.Device;
using Common.Xamarin.Device.Setting;
using BridaRa;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChannelAliasesView : StackLayout
	{
		/// <summary>
		/// Only assigning a new collection fires this callback, so adding to or removing from the
		/// same collection leaves the children unchanged.
		/// </summary>
		public static readonly BindableProperty DeviceSettingsProperty =
			BindableProperty.Create(nameof(DeviceSettings),
				typeof(ICollection<DeviceSettingViewModel>),
				typeof(ChannelAliasesView), null,
				propertyChanged: ((bindable, value, newValue) =>
				{
					((ChannelAliasesView)bindable).OnDeviceSettingsChanged();
				}));
		
		public ICollection<DeviceSettingViewModel> DeviceSettings
		{
			get => (ICollection<DeviceSettingViewModel>) GetValue(DeviceSettingsProperty);
			set => SetValue(DeviceSettingsProperty, value);
		}

		public ChannelAliasesView()
		{
			InitializeComponent ();
		}
		
		private void OnDeviceSettingsChanged()
		{
			// Clearing first means a null assignment leaves the view empty instead of still
			// showing the previous models.
			ItemsLayout.Children.Clear();
			if (DeviceSettings == null)
			{
				return;
			}
			
			foreach (var model in DeviceSettings)
			{
				ItemsLayout.Children.Add(new ChannelAliasView(model));
			}
		}
	}
}
