/*
 * Builds list rows in code: a device row with a bound name and a checkmark shown only while the
 * item's Selected is true, and an email row whose Delete context action passes the row's item to
 * OnDelete. Each cell binds against the item its list assigns as BindingContext. Colours come from
 * FindColorResource.
 */
using Xamarin.Forms;

namespace BridaRa.Views
{
    public partial class ReportsPage : ContentPage
    {
        private ViewCell CreateDeviceCell()
        {
            var nameLabel = new Label
            {
                AutomationId = "Label_DeviceName",
                TextColor = FindColorResource("TextGreyActive"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var selectedImage = new Image
            {
                Source = ImageSource.FromFile("_listoption_selected.png"),
                HeightRequest = 10,
                WidthRequest = 10,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            selectedImage.SetBinding(VisualElement.IsVisibleProperty, "Selected");

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(20, 0, 10, 0)
            };
            rowLayout.Children.Add(nameLabel);
            rowLayout.Children.Add(selectedImage);

            var cell = new ViewCell { View = rowLayout };
            // The automation id is formatted per item, e.g. serial number 123 gives
            // Button_SelectDevice_123, so each row can be located individually.
            cell.SetBinding(Element.AutomationIdProperty, new Binding("Device.SerialNumber", stringFormat: "Button_SelectDevice_{0}"));
            return cell;
        }

        private ViewCell CreateEmailCell()
        {
            var deleteItem = new MenuItem
            {
                Text = "Delete",
                IsDestructive = true
            };
            deleteItem.Clicked += OnDelete;
            // The "." path binds the parameter to the row's whole item, so the Clicked handler can
            // tell which row the action came from.
            deleteItem.SetBinding(MenuItem.CommandParameterProperty, ".");

            var emailLabel = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                TextColor = Color.Gray
            };
            emailLabel.SetBinding(Label.TextProperty, "EmailAddress");

            var rowLayout = new StackLayout
            {
                Padding = new Thickness(15, 0)
            };
            rowLayout.Children.Add(emailLabel);

            var cell = new ViewCell { View = rowLayout };
            cell.ContextActions.Add(deleteItem);
            return cell;
        }

        private Color FindColorResource(string key)
        {
            // Page resources win; only a missing key falls through to the application dictionary,
            // and either cast throws if the stored value is not a Color.
            if (Resources.TryGetValue(key, out object value))
            {
                return (Color)value;
            }
            return (Color)Application.Current.Resources[key];
        }
    }
}
