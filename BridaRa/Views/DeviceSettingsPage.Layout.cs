using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BridaRa.Views {
    
    
    public partial class DeviceSettingsPage : ContentPage {
        
        private Button switchButton;
        private Button cancel;
        private Button delete;
        
        /// <summary>
        /// Builds the page in code. Entries show only while SaveCancelVisible is true, and the
        /// matching read-only labels hide then, so each field appears once in either mode.
        /// </summary>
        private void InitializeComponent() {
            var scrollView = new ScrollView();
            var content = new StackLayout();
            var switchButton = new Button();
            var cancel = new Button();
            var delete = new Button();

            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((INameScope)nameScope).RegisterName("switchButton", switchButton);
            if (switchButton.StyleId == null) {
                switchButton.StyleId = "switchButton";
            }
            ((INameScope)nameScope).RegisterName("cancel", cancel);
            if (cancel.StyleId == null) {
                cancel.StyleId = "cancel";
            }
            ((INameScope)nameScope).RegisterName("delete", delete);
            if (delete.StyleId == null) {
                delete.StyleId = "delete";
            }
            this.switchButton = switchButton;
            this.cancel = cancel;
            this.delete = delete;

            Title = "Settings";
            scrollView.VerticalOptions = LayoutOptions.FillAndExpand;
            scrollView.HorizontalOptions = LayoutOptions.FillAndExpand;
            content.HorizontalOptions = LayoutOptions.FillAndExpand;
            content.VerticalOptions = LayoutOptions.FillAndExpand;
            content.Margin = new Thickness(0, 20, 0, 0);

            // Device name
            content.Children.Add(CreateHeaderLabel("DEVICE"));

            var deviceNameEntry = new BorderlessEntry();
            deviceNameEntry.AutomationId = "Entry_DeviceName";
            deviceNameEntry.FontSize = 12;
            deviceNameEntry.SetBinding(Entry.TextProperty, "DeviceName");
            deviceNameEntry.TextColor = (Color)FindStaticResource("TextGreyActive");
            deviceNameEntry.SetBinding(VisualElement.IsVisibleProperty, "SaveCancelVisible");
            deviceNameEntry.Margin = new Thickness(20, 0, 0, 0);
            content.Children.Add(deviceNameEntry);

            var deviceNameLabel = CreateValueLabel("Label_DeviceName", "DeviceName");
            deviceNameLabel.SetBinding(VisualElement.IsEnabledProperty, "SaveCancelVisible");
            AddHideWhenEnabledTrigger(deviceNameLabel);
            content.Children.Add(deviceNameLabel);
            content.Children.Add(CreateSeparator());

            // Location
            var locationLayout = CreateDropDownSection("LOCATION", "DropDown_DeviceLocation", OnLocationsTapped);
            locationLayout.Children.Add(CreateValueLabel("Label_DeviceLocationName", "Location.Name"));
            content.Children.Add(locationLayout);
            content.Children.Add(CreateSeparator());

            // Description
            content.Children.Add(CreateHeaderLabel("DESCRIPTION"));

            var descriptionEntry = new BorderlessEntry();
            descriptionEntry.AutomationId = "Entry_DeviceDescription";
            descriptionEntry.FontSize = 12;
            descriptionEntry.SetBinding(Entry.TextProperty, "Description");
            descriptionEntry.SetBinding(VisualElement.IsVisibleProperty, "SaveCancelVisible");
            descriptionEntry.TextColor = (Color)FindStaticResource("TextGreyActive");
            descriptionEntry.Margin = new Thickness(20, 0, 0, 0);
            content.Children.Add(descriptionEntry);

            var descriptionLabel = CreateValueLabel("Label_DeviceDescription", "Description");
            descriptionLabel.SetBinding(VisualElement.IsEnabledProperty, "SaveCancelVisible");
            AddHideWhenEnabledTrigger(descriptionLabel);
            content.Children.Add(descriptionLabel);
            content.Children.Add(CreateSeparator());

            // Serial number
            content.Children.Add(CreateHeaderLabel("SERIAL NO."));
            content.Children.Add(CreateValueLabel("Label_DeviceSerialNumber", "SerialNumber"));
            content.Children.Add(CreateSeparator());

            // Channel aliases
            var aliasesLayout = new StackLayout();
            aliasesLayout.SetBinding(VisualElement.IsEnabledProperty, "SaveCancelVisible");
            var channelAliasesView = new ChannelAliasesView();
            channelAliasesView.Margin = new Thickness(20, 0, 0, 0);
            channelAliasesView.SetBinding(ChannelAliasesView.DeviceSettingsProperty, "DeviceSettings");
            aliasesLayout.Children.Add(channelAliasesView);
            aliasesLayout.Children.Add(CreateSeparator());
            content.Children.Add(aliasesLayout);

            // Predecessor device
            var predecessorLayout = CreateDropDownSection("PREDECESSOR DEVICE", "DropDown_DevicePredecessor", OnPredecessorsTapped);
            predecessorLayout.Children.Add(CreateValueLabel("Label_DevicePredecessorName", "PredecessorName"));
            content.Children.Add(predecessorLayout);
            content.Children.Add(CreateSeparator());

            // Channel alarms
            var channelAlarmsView = new ChannelAlarmsView();
            channelAlarmsView.Margin = new Thickness(20, 0, 20, 0);
            channelAlarmsView.SetBinding(VisualElement.IsEnabledProperty, "SaveCancelVisible");
            channelAlarmsView.SetBinding(ChannelAlarmsView.MinMaxSettingsProperty, "DeviceSettings");
            content.Children.Add(channelAlarmsView);
            content.Children.Add(CreateSeparator());

            // Logging interval
            var loggingIntervalLayout = CreateDropDownSection("LOGGING INTERVAL", "DropDown_DeviceLoggingInterval", OnLoggingIntervalsTapped);
            var loggingIntervalLabel = new Label();
            loggingIntervalLabel.AutomationId = "Label_DeviceLoggingInterval";
            loggingIntervalLabel.FontSize = 12;
            loggingIntervalLabel.SetBinding(Label.TextProperty, new Binding("LoggingInterval", converter: (IValueConverter)FindStaticResource("LoggingIntervalConverter")));
            loggingIntervalLabel.TextColor = (Color)FindStaticResource("TextGreyActive");
            loggingIntervalLabel.Margin = new Thickness(20, 0, 0, 0);
            loggingIntervalLayout.Children.Add(loggingIntervalLabel);
            content.Children.Add(loggingIntervalLayout);
            content.Children.Add(CreateSeparator());

            // Altitude
            var altitudeLayout = new StackLayout();
            altitudeLayout.SetBinding(VisualElement.IsVisibleProperty, "AltitudeVisibility");
            altitudeLayout.Children.Add(CreateHeaderLabel("ALTITUDE (in meters)"));
            var altitudeEntry = new BorderlessEntry();
            altitudeEntry.AutomationId = "Entry_DeviceAltitude";
            altitudeEntry.SetBinding(VisualElement.IsEnabledProperty, "SaveCancelVisible");
            altitudeEntry.FontSize = 12;
            altitudeEntry.SetBinding(Entry.TextProperty, "Altitude");
            altitudeEntry.TextColor = (Color)FindStaticResource("TextGreyActive");
            altitudeEntry.Margin = new Thickness(20, 0, 0, 0);
            altitudeLayout.Children.Add(altitudeEntry);
            altitudeLayout.Children.Add(CreateSeparator());
            content.Children.Add(altitudeLayout);

            // Time zone
            var timeZoneLayout = CreateDropDownSection("TIME ZONE", "DropDown_TimeZone", OnTimeZoneTapped);
            var timeZoneLabel = new Label();
            timeZoneLabel.Margin = new Thickness(20, 0, 0, 0);
            timeZoneLabel.AutomationId = "Label_TimeZoneName";
            timeZoneLabel.SetBinding(Label.TextProperty, "TimeZoneString");
            timeZoneLabel.TextColor = Color.FromRgb(120, 120, 120);
            timeZoneLayout.Children.Add(timeZoneLabel);
            timeZoneLayout.Children.Add(CreateSeparator());
            content.Children.Add(timeZoneLayout);

            // Buttons for an active device
            var activeLayout = new StackLayout();
            activeLayout.SetBinding(VisualElement.IsVisibleProperty, "Device.IsActive");
            activeLayout.Padding = new Thickness(0);

            switchButton.AutomationId = "Button_SwitchFromViewToEdit";
            switchButton.SetBinding(Button.TextProperty, "SwitchButtonTitle");
            switchButton.SetBinding(VisualElement.IsVisibleProperty, "EditButtonVisible");
            switchButton.SetBinding(Button.CommandProperty, "EditSaveCommand");
            switchButton.BackgroundColor = (Color)FindStaticResource("PrimaryColor");
            switchButton.TextColor = Color.White;
            switchButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            switchButton.HeightRequest = 50;
            switchButton.Margin = new Thickness(20, 0, 20, 0);
            activeLayout.Children.Add(switchButton);

            var editButtonsLayout = new StackLayout();
            editButtonsLayout.Orientation = StackOrientation.Horizontal;
            editButtonsLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            cancel.AutomationId = "Button_Cancel";
            cancel.Text = "Cancel";
            cancel.SetBinding(Button.CommandProperty, "CancelCommand");
            cancel.Margin = new Thickness(20, 0, 0, 10);
            cancel.HorizontalOptions = LayoutOptions.FillAndExpand;
            cancel.TextColor = (Color)FindStaticResource("PrimaryColor");
            cancel.BorderColor = (Color)FindStaticResource("PrimaryColor");
            cancel.BorderWidth = 1;
            cancel.BackgroundColor = Color.White;
            cancel.SetBinding(VisualElement.IsVisibleProperty, "SaveCancelVisible");
            editButtonsLayout.Children.Add(cancel);

            delete.AutomationId = "Button_Delete";
            delete.Text = "Deactivate";
            delete.SetBinding(Button.CommandProperty, "DeactivateCommand");
            delete.Margin = new Thickness(10, 0, 20, 10);
            delete.HorizontalOptions = LayoutOptions.FillAndExpand;
            delete.TextColor = (Color)FindStaticResource("DangerColor");
            delete.BorderColor = (Color)FindStaticResource("DangerColor");
            delete.BorderWidth = 1;
            delete.BackgroundColor = Color.White;
            delete.SetBinding(VisualElement.IsVisibleProperty, "SaveCancelVisible");
            editButtonsLayout.Children.Add(delete);

            activeLayout.Children.Add(editButtonsLayout);
            content.Children.Add(activeLayout);

            // Button for an inactive device
            var inactiveLayout = new StackLayout();
            inactiveLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Device.IsActive", converter: (IValueConverter)FindStaticResource("InverseBooleanValueConverter")));
            inactiveLayout.Padding = new Thickness(20, 0, 20, 20);

            var activateButton = new Button();
            activateButton.AutomationId = "Button_ActivateDevice";
            activateButton.SetBinding(VisualElement.IsVisibleProperty, "AuthenticationService.LoggedInUser.IsAdmin");
            activateButton.Text = StringResources.DeviceSettingsPage_Activate;
            activateButton.Clicked += OnActivateTapped;
            activateButton.Style = (Style)FindStaticResource("PrimaryButtonStyle");
            inactiveLayout.Children.Add(activateButton);
            content.Children.Add(inactiveLayout);

            scrollView.Content = content;
            Content = scrollView;
        }

        /// <summary>
        /// Page resources win over application resources. A key missing from both makes the
        /// application indexer throw.
        /// </summary>
        private object FindStaticResource(string key) {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }

        private Label CreateHeaderLabel(string text) {
            var label = new Label();
            label.FontSize = 14;
            label.Text = text;
            label.TextColor = (Color)FindStaticResource("PrimaryColor");
            label.Margin = new Thickness(20, 0, 0, 0);
            return label;
        }

        private Label CreateValueLabel(string automationId, string path) {
            var label = new Label();
            label.AutomationId = automationId;
            label.FontSize = 12;
            label.SetBinding(Label.TextProperty, path);
            label.TextColor = (Color)FindStaticResource("TextGreyActive");
            label.Margin = new Thickness(20, 0, 0, 0);
            return label;
        }

        private static BoxView CreateSeparator() {
            var separator = new BoxView();
            separator.Color = Color.Silver;
            separator.HeightRequest = 1;
            separator.Margin = new Thickness(0, 10, 0, 10);
            return separator;
        }

        /// <summary>
        /// Hides the label whenever it is enabled. Callers bind IsEnabled to SaveCancelVisible, so
        /// the label shows only outside edit mode.
        /// </summary>
        private static void AddHideWhenEnabledTrigger(Label label) {
            var trigger = new Trigger(typeof(Label));
            trigger.Property = VisualElement.IsEnabledProperty;
            trigger.Value = true;
            trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            label.Triggers.Add(trigger);
        }

        /// <summary>
        /// The tap recognizer covers the whole section, so it fires whatever SaveCancelVisible is.
        /// Only the arrow image follows that flag.
        /// </summary>
        private StackLayout CreateDropDownSection(string title, string dropDownAutomationId, System.EventHandler tapped) {
            var section = new StackLayout();
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.NumberOfTapsRequired = 1;
            tapGestureRecognizer.Tapped += tapped;
            section.GestureRecognizers.Add(tapGestureRecognizer);

            var header = new StackLayout();
            header.Orientation = StackOrientation.Horizontal;

            var titleLabel = CreateHeaderLabel(title);
            titleLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            header.Children.Add(titleLabel);

            var dropDown = new Image();
            dropDown.AutomationId = dropDownAutomationId;
            dropDown.Source = ImageSource.FromFile("_dropdown_downv.png");
            dropDown.WidthRequest = 12;
            dropDown.HeightRequest = 12;
            dropDown.SetBinding(VisualElement.IsVisibleProperty, "SaveCancelVisible");
            dropDown.HorizontalOptions = LayoutOptions.End;
            dropDown.Margin = new Thickness(0, 0, 20, 0);
            header.Children.Add(dropDown);

            // Holds only the header. Callers append the value label after it.
            section.Children.Add(header);
            return section;
        }
    }
}
