// Stand-in for Syncfusion's SfListView (Syncfusion.SfListView.XForms, not served here): a plain
// Xamarin.Forms layout that shows one row per item of ItemsSource, made from ItemTemplate (a ViewCell's
// view or a view) with the item as its BindingContext, and remakes the rows when the items change.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode
    {
        None,
        Height,
        DynamicHeight
    }

    public class SfListView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView),
                propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).OnItemsSourceChanged(oldValue, newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView),
                propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).MakeRows());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public AutoFitMode AutoFitMode { get; set; }

        public SelectionMode SelectionMode { get; set; }

        public double ItemSpacing
        {
            get => Spacing;
            set => Spacing = value;
        }

        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += OnItemsChanged;
            MakeRows();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => MakeRows();

        void MakeRows()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template.CreateContent();
                var row = content is ViewCell cell ? cell.View : content as View;
                if (row == null)
                    continue;
                row.BindingContext = item;
                Children.Add(row);
            }
        }
    }
}
