/*
 * Base class for bindable models that raises PropertyChanged events. Callers can name the changed
 * property as a string or as a lambda, or let the compiler supply the calling member's name.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace BridaRa.Models
{
    public class BindableModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName fills in the calling property's name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            // A lambda such as () => Selected has a MemberExpression body. If the value is
            // converted, as in boxing, the member sits inside a UnaryExpression's operand.
            var memberExpression = property.Body as MemberExpression ?? ((UnaryExpression)property.Body).Operand as MemberExpression;
            RaisePropertyChanged(memberExpression.Member.Name);
        }

        public void RaisePropertyChanged(string whichProperty)
        {
            OnPropertyChanged(whichProperty);
        }
    }
}
