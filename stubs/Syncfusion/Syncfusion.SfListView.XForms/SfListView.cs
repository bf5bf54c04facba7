// Stand-in for Syncfusion's SfListView (Syncfusion.SfListView.XForms, not served here): a plain
// Xamarin.Forms layout that shows one row per item of ItemsSource, made from ItemTemplate (a ViewCell's
// view) with the item as its BindingContext.
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode
    {
        Height
    }

    public class SfListView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView),
                propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).MakeRows());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView),
                propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).MakeRows());

        public IEnumerable ItemsSource => (IEnumerable)GetValue(ItemsSourceProperty);

        public DataTemplate ItemTemplate => (DataTemplate)GetValue(ItemTemplateProperty);

        public AutoFitMode AutoFitMode { get; set; }

        public SelectionMode SelectionMode { get; set; }

        public double ItemSpacing { get; set; }

        void MakeRows()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                var row = ((ViewCell)ItemTemplate.CreateContent()).View;
                row.BindingContext = item;
                Children.Add(row);
            }
        }
    }
}
