/*
 * Copies any sequence into a new ObservableCollection in enumeration order; later changes to the
 * source are not seen.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Common.Xamarin.Extensions
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}
