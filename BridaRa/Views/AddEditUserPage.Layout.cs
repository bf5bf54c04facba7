/*
 * Builds the user add/edit form entirely in code: a fixed 50-unit top row holds the admin
 * checkbox, and a scrolling form fills the rest. Every input is bound by property path to the
 * page's binding context, so values flow to whatever object is set as BindingContext. The static
 * helpers create repeated pieces (labels, entries, separators, option rows) with shared margins
 * and colors. Colors and converters are looked up from application resources while the tree is
 * built, so those resources must be loaded before this page is created.
 */
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using Syncfusion.XForms.Buttons;
using BridaRa.ViewModels;

namespace BridaRa.Views
{
    public partial class AddEditUserPage : ContentPage
    {
        /// <summary>
        /// Shared grey for typed text and the selected-locations label.
        /// </summary>
        private static readonly Color EntryTextColor = Color.FromRgb(120, 120, 120);
        private static readonly Color AdminCheckColor = Color.FromRgb(25, 152, 212);
        private static readonly Color DeleteColor = Color.FromRgb(255, 112, 66);

        /// <summary>
        /// These fields stay null until InitializeComponent assigns them.
        /// </summary>
        private BorderlessEntry firstNameEntry;
        private BorderlessEntry lastName;
        private BorderlessEntry emailEntry;
        private BorderlessEntry passwordEntry;
        private BorderlessEntry confirmPasswordEntry;
        /// <summary>
        /// The dial-code picker starts hidden; the visible code comes from CountryCodeLabel, which
        /// is bound to DialCode.
        /// </summary>
        private Picker DialCodePicker;
        private Label CountryCodeLabel;
        private BorderlessEntry phoneEntry;
        private Image locationsDropDown;
        private Label LocationsListLabel;
        /// <summary>
        /// Starts hidden with a fixed 110-unit height; tapping the locations header raises
        /// OnLocationsTapped.
        /// </summary>
        private ListView LocationsList;
        private Image EmailSelected;
        private Image PushSelected;
        private Image SmsSelected;
        private Image FahrenheitSelected;
        private Image CelsiusSelected;
        private Image mbSelected;
        private Image inHgSelected;
        private Image mmHgSelected;
        private Button switchButton;
        private Button cancel;
        private Button delete;

        /// <summary>
        /// Hides the scroll view while IsBusy is true, by binding through
        /// InverseBooleanValueConverter.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(Page.TitleProperty, "UserFullName");

            var rootGrid = new Grid { BackgroundColor = Color.White };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var adminLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(adminLayout, 0);
            Grid.SetColumn(adminLayout, 0);
            var isAdminCheckBox = new SfCheckBox
            {
                AutomationId = "CheckBox_IsAdmin",
                Text = "Is Admin",
                CheckedColor = AdminCheckColor,
                UncheckedColor = AdminCheckColor,
                Margin = new Thickness(40, 0, 0, 0)
            };
            isAdminCheckBox.SetBinding(SfCheckBox.IsCheckedProperty, "IsAdmin");
            isAdminCheckBox.SetBinding(VisualElement.IsVisibleProperty, "IsAdminCheckboxVisible");
            adminLayout.Children.Add(isAdminCheckBox);
            rootGrid.Children.Add(adminLayout);

            var scrollView = new ScrollView
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(scrollView, 1);
            Grid.SetColumn(scrollView, 0);
            scrollView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsBusy", converter: FromResources<IValueConverter>("InverseBooleanValueConverter")));

            var formLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10
            };

            formLayout.Children.Add(SectionLabel("First Name"));
            firstNameEntry = TextEntry("Entry_FirstName", "First Name", "SelectedUser.FirstName");
            formLayout.Children.Add(firstNameEntry);
            formLayout.Children.Add(Separator());

            formLayout.Children.Add(SectionLabel("Last Name"));
            lastName = TextEntry("Entry_LastName", "Last Name", "SelectedUser.LastName");
            formLayout.Children.Add(lastName);
            formLayout.Children.Add(Separator());

            formLayout.Children.Add(SectionLabel("Email"));
            emailEntry = TextEntry("Entry_Email", "Email", "SelectedUser.Email");
            emailEntry.Keyboard = Keyboard.Email;
            formLayout.Children.Add(emailEntry);
            formLayout.Children.Add(Separator());

            formLayout.Children.Add(SectionLabel("Password"));
            passwordEntry = TextEntry("Entry_Password", "Password", "SelectedUser.Password");
            passwordEntry.IsPassword = true;
            formLayout.Children.Add(passwordEntry);
            formLayout.Children.Add(Separator());

            formLayout.Children.Add(SectionLabel("Confirm Password"));
            confirmPasswordEntry = TextEntry("Entry_ConfirmPassword", "Confirm Password", "SelectedUser.ConfirmPassword");
            confirmPasswordEntry.IsPassword = true;
            formLayout.Children.Add(confirmPasswordEntry);
            formLayout.Children.Add(Separator());

            formLayout.Children.Add(SectionLabel("Phone Number"));
            var phoneLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            DialCodePicker = new Picker
            {
                IsVisible = false,
                BackgroundColor = Color.Fuchsia,
                ItemDisplayBinding = new Binding("name"),
                Title = "+1 ",
                TextColor = FromResources<Color>("TextGreyActive")
            };
            DialCodePicker.SetBinding(Picker.ItemsSourceProperty, "CountriesList");
            phoneLayout.Children.Add(DialCodePicker);
            CountryCodeLabel = new Label
            {
                AutomationId = "Label_PhoneNumberCountryCode",
                Margin = new Thickness(20, 0, 0, 0),
                TextColor = FromResources<Color>("TextGreyActive"),
                VerticalTextAlignment = TextAlignment.Center
            };
            CountryCodeLabel.SetBinding(Label.TextProperty, "DialCode");
            phoneLayout.Children.Add(CountryCodeLabel);
            phoneEntry = new BorderlessEntry
            {
                AutomationId = "Entry_PhoneNumber",
                Placeholder = "Phone Number",
                Keyboard = Keyboard.Numeric,
                Margin = new Thickness(10, 0, 10, 0),
                TextColor = EntryTextColor,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            phoneEntry.SetBinding(Entry.TextProperty, "PhoneNumber");
            phoneLayout.Children.Add(phoneEntry);
            formLayout.Children.Add(phoneLayout);
            formLayout.Children.Add(Separator());

            var locationsLayout = new StackLayout();
            var locationsTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            locationsTap.Tapped += OnLocationsTapped;
            locationsLayout.GestureRecognizers.Add(locationsTap);
            var locationsHeader = new Grid { Margin = new Thickness(20, 0, 20, 0) };
            locationsHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            locationsHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            locationsHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var locationsTitle = new Label
            {
                Text = "Locations",
                TextColor = FromResources<Color>("SecondaryColor")
            };
            Grid.SetRow(locationsTitle, 0);
            Grid.SetColumn(locationsTitle, 0);
            locationsHeader.Children.Add(locationsTitle);
            locationsDropDown = new Image
            {
                AutomationId = "Button_ShowLocations",
                Source = "_dropdown_downv.png",
                HeightRequest = 12,
                WidthRequest = 12
            };
            Grid.SetRow(locationsDropDown, 0);
            Grid.SetColumn(locationsDropDown, 1);
            locationsHeader.Children.Add(locationsDropDown);
            locationsLayout.Children.Add(locationsHeader);
            LocationsListLabel = new Label
            {
                AutomationId = "Label_SelectedLocationsText",
                Margin = new Thickness(20, 0, 20, 0),
                TextColor = EntryTextColor
            };
            LocationsListLabel.SetBinding(Label.TextProperty, "LocationLabel");
            locationsLayout.Children.Add(LocationsListLabel);
            formLayout.Children.Add(locationsLayout);

            LocationsList = new ListView
            {
                AutomationId = "List_Locations",
                BackgroundColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                HeightRequest = 110,
                IsVisible = false
            };
            LocationsList.SetBinding(ListView.ItemsSourceProperty, "LocationItems");
            LocationsList.ItemTemplate = CreateLocationItemTemplate();
            formLayout.Children.Add(LocationsList);
            formLayout.Children.Add(Separator());

            formLayout.Children.Add(SectionLabel("Alert"));
            var alertLayout = OptionRow();
            EmailSelected = SelectionImage("Button_SelectEmailAlert", "EmailSelected", 0);
            alertLayout.Children.Add(EmailSelected);
            alertLayout.Children.Add(OptionLabel("Email"));
            PushSelected = SelectionImage("Button_SelectPushAlert", "PushSelected", 32);
            alertLayout.Children.Add(PushSelected);
            alertLayout.Children.Add(OptionLabel("Push"));
            SmsSelected = SelectionImage("Button_SelectSmsAlert", "SmsSelected", 25);
            SmsSelected.SetBinding(VisualElement.IsVisibleProperty, "IsSmsAdded");
            alertLayout.Children.Add(SmsSelected);
            var smsLabel = OptionLabel("SMS");
            smsLabel.SetBinding(VisualElement.IsVisibleProperty, "IsSmsAdded");
            alertLayout.Children.Add(smsLabel);
            formLayout.Children.Add(alertLayout);
            formLayout.Children.Add(Separator());

            var unitsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 10,
                Margin = new Thickness(20, 0, 0, 0)
            };

            unitsLayout.Children.Add(UnitsTitle("Temperature:"));
            var temperatureLayout = OptionRow();
            FahrenheitSelected = SelectionImage("Button_SelectFahrenheitTemperature", "FahrenheitSelected", 0);
            temperatureLayout.Children.Add(FahrenheitSelected);
            temperatureLayout.Children.Add(OptionLabel("°F"));
            CelsiusSelected = SelectionImage("Button_SelectCelsiusTemperature", "CelsiusSelected", 40);
            temperatureLayout.Children.Add(CelsiusSelected);
            temperatureLayout.Children.Add(OptionLabel("°C"));
            unitsLayout.Children.Add(temperatureLayout);

            unitsLayout.Children.Add(UnitsTitle("Pressure:"));
            var pressureLayout = OptionRow();
            mbSelected = SelectionImage("Button_SelectMbPressure", "MillibarsSelected", 0);
            pressureLayout.Children.Add(mbSelected);
            pressureLayout.Children.Add(OptionLabel("mb"));
            inHgSelected = SelectionImage("Button_SelectInHgPressure", "InchesMercurySelected", 32);
            pressureLayout.Children.Add(inHgSelected);
            pressureLayout.Children.Add(OptionLabel("inHg"));
            mmHgSelected = SelectionImage("Button_SelectMmHgPressure", "MillimetersMercurySelected", 25);
            pressureLayout.Children.Add(mmHgSelected);
            pressureLayout.Children.Add(OptionLabel("mmHg"));
            unitsLayout.Children.Add(pressureLayout);

            unitsLayout.Children.Add(UnitsTitle("Humidity:"));
            unitsLayout.Children.Add(FixedUnitRow("% RH"));

            unitsLayout.Children.Add(UnitsTitle("Carbon Dioxide - %CO2:"));
            unitsLayout.Children.Add(FixedUnitRow("%CO2"));

            unitsLayout.Children.Add(UnitsTitle("Carbon Dioxide:"));
            unitsLayout.Children.Add(FixedUnitRow("PPM CO2"));

            formLayout.Children.Add(unitsLayout);
            formLayout.Children.Add(Separator());

            switchButton = new Button
            {
                AutomationId = "Button_Save",
                Text = "Save",
                BackgroundColor = FromResources<Color>("SecondaryColor"),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50,
                Margin = new Thickness(20, 20, 20, 0)
            };
            formLayout.Children.Add(switchButton);

            var buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            cancel = new Button
            {
                AutomationId = "Button_Cancel",
                Text = "Cancel",
                Margin = new Thickness(20, 0, 0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = FromResources<Color>("SecondaryColor"),
                BorderColor = FromResources<Color>("SecondaryColor"),
                BorderWidth = 1,
                BackgroundColor = Color.White
            };
            buttonsLayout.Children.Add(cancel);
            delete = new Button
            {
                AutomationId = "Button_Delete",
                Text = "Delete",
                Margin = new Thickness(10, 0, 20, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = DeleteColor,
                BorderColor = DeleteColor,
                BorderWidth = 1,
                BackgroundColor = Color.White
            };
            delete.SetBinding(VisualElement.IsVisibleProperty, "IsDeleteVisible");
            buttonsLayout.Children.Add(delete);
            formLayout.Children.Add(buttonsLayout);

            scrollView.Content = formLayout;
            rootGrid.Children.Add(scrollView);
            Content = rootGrid;
        }

        /// <summary>
        /// Plain cast of an application resource, so a value of another type, or a null read into
        /// Color, throws at build time.
        /// </summary>
        private static T FromResources<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private static Label SectionLabel(string text)
        {
            return new Label
            {
                Text = text,
                TextColor = FromResources<Color>("SecondaryColor"),
                Margin = new Thickness(20, 0, 0, 0)
            };
        }

        private static Label UnitsTitle(string text)
        {
            return new Label
            {
                Text = text,
                TextColor = FromResources<Color>("SecondaryColor")
            };
        }

        /// <summary>
        /// Binding path is relative to the binding context, for example "SelectedUser.FirstName".
        /// </summary>
        private static BorderlessEntry TextEntry(string automationId, string placeholder, string path)
        {
            var entry = new BorderlessEntry
            {
                AutomationId = automationId,
                Placeholder = placeholder,
                Margin = new Thickness(20, 0, 20, 0),
                TextColor = EntryTextColor
            };
            entry.SetBinding(Entry.TextProperty, path);
            return entry;
        }

        private static BoxView Separator()
        {
            return new BoxView { Color = Color.Silver, HeightRequest = 1 };
        }

        private static StackLayout OptionRow()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(20, 0, 0, 0)
            };
        }

        private static Label OptionLabel(string text)
        {
            return new Label
            {
                Text = text,
                TextColor = FromResources<Color>("TextGreyActive"),
                VerticalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// Radio-style image whose source comes from RadioButtonSelectionConverter applied to the
        /// bound selection property.
        /// </summary>
        private static Image SelectionImage(string automationId, string path, double leftMargin)
        {
            var image = new Image
            {
                AutomationId = automationId,
                HeightRequest = 20,
                WidthRequest = 20
            };
            // A leftMargin of 0 keeps the default margin, so the first option in a row sits flush
            // with the row's own 20-unit indent.
            if (leftMargin > 0)
            {
                image.Margin = new Thickness(leftMargin, 0, 0, 0);
            }
            image.SetBinding(Image.SourceProperty,
                new Binding(path, converter: FromResources<IValueConverter>("RadioButtonSelectionConverter")));
            return image;
        }

        /// <summary>
        /// For units with a single choice, the check image is static and bound to nothing.
        /// </summary>
        private static StackLayout FixedUnitRow(string text)
        {
            var row = OptionRow();
            row.Children.Add(new Image
            {
                Source = "checked.png",
                HeightRequest = 20,
                WidthRequest = 20
            });
            row.Children.Add(OptionLabel(text));
            return row;
        }
    }
}
