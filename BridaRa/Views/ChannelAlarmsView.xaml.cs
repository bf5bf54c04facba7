/*
 * Shows one ChannelAlarmView row per item of the bound MinMaxSettings collection. Assigning a new
 * collection runs the property-changed callback, which clears ItemsLayout and rebuilds its rows.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Xamarin.MinMaxSettings;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChannelAlarmsView : Grid
    {
        /// <summary>
        /// The callback runs only when a different value is assigned, so changing items inside the
        /// same collection does not rebuild the rows.
        /// </summary>
        public static readonly BindableProperty MinMaxSettingsProperty =
            BindableProperty.Create(
                "MinMaxSettings",
                typeof(ICollection),
                typeof(ChannelAlarmsView),
                default(ICollection),
                BindingMode.OneWay,
                propertyChanged: (bindable,value, newValue) => ((ChannelAlarmsView)bindable).OnDeviceSettingsChanged());
        
        public ChannelAlarmsView()
        {
            InitializeComponent();
        }

        public ICollection MinMaxSettings
        {
            get => (ICollection)GetValue(MinMaxSettingsProperty);
            set => SetValue(MinMaxSettingsProperty, value);
        }

        private void OnDeviceSettingsChanged()
        {
            // Clearing before the null check means setting null also removes the old rows.
            ItemsLayout.Children.Clear();
            if (MinMaxSettings == null) return;
            
            
            // Every item must be an IMinMaxSettings, or the cast throws.
            foreach (IMinMaxSettings child in MinMaxSettings)
            {
                ItemsLayout.Children.Add(new ChannelAlarmView(child));
            }
        }
    }
}
