/*
 * Shows a LazyListCollection and asks it for the next page whenever the row holding its last item
 * comes into view; the collection decides whether a load actually starts.
 */
using Xamarin.Forms;

namespace Common.Xamarin.Views.LazyList
{
    /// <summary>
    /// A ListView over a LazyListCollection: when the last row appears, the next page is loaded.
    /// </summary>
    public class LazyListView : ListView
    {
        /// <summary>
        /// Setting Collection also makes it the ItemsSource, so binding Collection alone fills the
        /// list.
        /// </summary>
        public static readonly BindableProperty CollectionProperty =
            BindableProperty.Create(nameof(Collection), typeof(LazyListCollection), typeof(LazyListView),
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((LazyListView)bindable).ItemsSource = (LazyListCollection)newValue);

        public LazyListView()
        {
            ItemAppearing += OnItemAppearing;
        }

        public LazyListCollection Collection
        {
            get => (LazyListCollection)GetValue(CollectionProperty);
            set => SetValue(CollectionProperty, value);
        }

        private async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var collection = Collection;
            // Only the current last item triggers a load; an empty collection never does, so
            // RefreshAsync must fetch the first page.
            if (collection == null || collection.Count == 0 || !Equals(e.Item, collection[collection.Count - 1]))
            {
                return;
            }

            // Repeated appearances are harmless, since LoadMoreAsync returns at once while a page
            // is loading or after the last page.
            await collection.LoadMoreAsync();
        }
    }
}
