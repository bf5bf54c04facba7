using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Common.Xamarin.Utils
{
    /// <summary>
    /// The property-change core the view models share (the app's Models/BindableModel does the same).
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string whichProperty)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs from the old one.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
