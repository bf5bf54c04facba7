using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Common.Xamarin.Views.LazyList
{
    /// <summary>
    /// A list filled page by page. loadPage(pageSize, pageIndex) returns one page, with pageIndex
    /// counting from 1. A page shorter than pageSize is the last one: after it no more pages are
    /// asked for until RefreshAsync starts over.
    /// </summary>
    public class LazyListCollection : ObservableCollection<object>
    {
        private readonly int _pageSize;
        private readonly Func<int, int, Task<IList<object>>> _loadPage;
        private int _nextPageIndex = 1;
        private bool _hasMorePages = true;
        private bool _isLoading;
        private int _generation;

        public LazyListCollection(int pageSize, Func<int, int, Task<IList<object>>> loadPage)
        {
            _pageSize = pageSize;
            _loadPage = loadPage;
        }

        /// <summary>
        /// Empties the list and loads the first page again.
        /// </summary>
        public Task RefreshAsync()
        {
            _generation++;
            _nextPageIndex = 1;
            _hasMorePages = true;
            _isLoading = false;
            Clear();
            return LoadMoreAsync();
        }

        /// <summary>
        /// Appends the next page, unless the last page has been loaded or a page is loading now.
        /// </summary>
        public async Task LoadMoreAsync()
        {
            if (_isLoading || !_hasMorePages)
            {
                return;
            }

            var generation = _generation;
            _isLoading = true;
            IList<object> page;
            try
            {
                page = await _loadPage(_pageSize, _nextPageIndex);
            }
            finally
            {
                if (generation == _generation)
                {
                    _isLoading = false;
                }
            }

            // A refresh started meanwhile: this page belongs to the old list.
            if (generation != _generation)
            {
                return;
            }

            page = page ?? new List<object>();
            foreach (var item in page)
            {
                Add(item);
            }

            _nextPageIndex++;
            _hasMorePages = page.Count >= _pageSize && page.Count > 0;
        }
    }
}
