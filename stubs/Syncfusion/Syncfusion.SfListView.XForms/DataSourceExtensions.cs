// Stand-in for Syncfusion.DataSource.Extensions (Syncfusion.DataSource.Portable, not served here; kept in
// this project): ToObservableCollection, the one member BridaRa calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syncfusion.DataSource.Extensions
{
    public static class FunctionalExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}
