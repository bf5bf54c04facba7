/*
 * Builds the row layout for a locations list on the user add/edit page and declares a small item
 * type pairing a name with an integer ID. Each row is a horizontal stack with a label bound to the
 * item's Name and a small image whose visibility is bound to the item's Selected value.
 */
using Refit;
using Xamarin.Forms;
using Newtonsoft.Json;
using BridaRa.Resources;
using Common.Xamarin;
using Plugin.Permissions.Abstractions;
using ZXing;
using Xamarin.Forms.Xaml;
using DeviceCloud.Domain;

namespace BridaRa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditUserPage : ContentPage
    {
        // Item template of the locations list: the location name and a mark when it is selected.
        private static DataTemplate CreateLocationItemTemplate()
        {
            // The factory lambda runs for every cell the list creates, so each row gets its own
            // views and bindings instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(20, 0, 10, 0)
                };

                var nameLabel = new Label
                {
                    AutomationId = "Label_LocationName",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                // A dynamic resource is looked up by key and reapplied if the resource is replaced
                // at runtime, unlike a fixed color.
                nameLabel.SetDynamicResource(Label.TextColorProperty, "TextGreyActive");
                layout.Children.Add(nameLabel);

                var selectedImage = new Image
                {
                    AutomationId = "Image_LocationSelected",
                    Source = "_listoption_selected.png",
                    HeightRequest = 10,
                    WidthRequest = 10,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                // The image shows only while the bound item's Selected is true, so it marks the
                // chosen location.
                selectedImage.SetBinding(VisualElement.IsVisibleProperty, "Selected");
                layout.Children.Add(selectedImage);

                return new ViewCell { View = layout };
            });
        }
    }

    public class RadioItem
    {
        public string Name { get; set; }
        public int ID { get; set; }
    }
}
