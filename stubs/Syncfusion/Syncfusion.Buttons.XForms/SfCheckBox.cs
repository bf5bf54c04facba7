// Stand-in for Syncfusion's SfCheckBox, SfRadioButton and SfRadioGroup (Syncfusion.Buttons.XForms, not
// served here): plain Xamarin.Forms buttons holding a bool? IsChecked. A tap (Clicked) toggles a check
// box and checks a radio button; a checked radio button unchecks the other radio buttons of its group.
// StateChanged is raised for changes once the control is in a page, not while the page is being built.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class StateChangedEventArgs : EventArgs
    {
    }

    public class SfCheckBox : Button
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SfCheckBox)bindable).OnIsCheckedChanged());

        public SfCheckBox()
        {
            Clicked += (sender, e) => OnTapped();
        }

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Color CheckedColor { get; set; }
        public Color UncheckedColor { get; set; }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        protected virtual void OnTapped()
        {
            IsChecked = !(IsChecked ?? false);
        }

        protected virtual void OnIsCheckedChanged()
        {
            if (Parent != null)
                StateChanged?.Invoke(this, new StateChangedEventArgs());
        }
    }

    public class SfRadioButton : SfCheckBox
    {
        protected override void OnTapped()
        {
            IsChecked = true;
        }

        protected override void OnIsCheckedChanged()
        {
            // The others are unchecked first, so every StateChanged handler sees the final state.
            if (IsChecked == true && Parent is SfRadioGroup group)
                foreach (var child in group.Children)
                    if (child != this && child is SfRadioButton other)
                        other.IsChecked = false;
            base.OnIsCheckedChanged();
        }
    }

    public class SfRadioGroup : StackLayout
    {
    }
}
