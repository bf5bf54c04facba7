using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace Common.Xamarin.Extensions
{
    public static class EntryValidationExtensions
    {
        /// <summary>
        /// Starts a set of rules for this entry; they take effect on Save().
        /// </summary>
        public static EntryValidationBuilder ValidationBuilder(this Entry entry)
        {
            return new EntryValidationBuilder(entry);
        }
    }

    /// <summary>
    /// Collects a check (IsNumber) and corrections (RoundToNearest, RangeClamp, applied in the order
    /// given) for one entry.
    /// </summary>
    public class EntryValidationBuilder
    {
        private readonly Entry _entry;
        private readonly List<Func<double, double>> _corrections = new List<Func<double, double>>();
        private EntryValidationMode _mode = EntryValidationMode.Always;
        private bool _isNumber;

        public EntryValidationBuilder(Entry entry)
        {
            _entry = entry;
        }

        public EntryValidationBuilder WithValidationMode(EntryValidationMode mode)
        {
            _mode = mode;
            return this;
        }

        /// <summary>
        /// The text must be a number. While typing, an empty text, a lone minus sign and a number
        /// ending in the decimal separator are let through so a number can be built up.
        /// </summary>
        public EntryValidationBuilder IsNumber()
        {
            _isNumber = true;
            return this;
        }

        /// <summary>
        /// Rounds a number to the nearest multiple of the step, halves away from zero (125 to 130,
        /// -15 to -20 for a step of 10).
        /// </summary>
        public EntryValidationBuilder RoundToNearest(Func<int> step)
        {
            _corrections.Add(value =>
            {
                var size = step();
                return size == 0 ? value : Math.Round(value / size, MidpointRounding.AwayFromZero) * size;
            });
            return this;
        }

        /// <summary>
        /// Holds a number within min and max.
        /// </summary>
        public EntryValidationBuilder RangeClamp(Func<int> min, Func<int> max)
        {
            _corrections.Add(value => Math.Max(min(), Math.Min(max(), value)));
            return this;
        }

        /// <summary>
        /// Attaches the rules to the entry.
        /// </summary>
        public void Save()
        {
            _entry.TextChanged += OnTextChanged;
            _entry.Completed += OnEditingEnded;
            _entry.Unfocused += OnEditingEnded;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue;
            if (_mode == EntryValidationMode.HardValidation && _isNumber && !IsPartial(text) && !TryParse(text, out _))
            {
                _entry.Text = e.OldTextValue;
            }
        }

        private void OnEditingEnded(object sender, EventArgs e)
        {
            if (_corrections.Count == 0 || !TryParse(_entry.Text, out var value))
            {
                return;
            }

            foreach (var correction in _corrections)
            {
                value = correction(value);
            }

            _entry.Text = value.ToString(CultureInfo.CurrentCulture);
        }

        private static bool IsPartial(string text)
        {
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return string.IsNullOrEmpty(text) || text == "-" ||
                   (text.EndsWith(separator) && TryParse(text.Substring(0, text.Length - separator.Length), out _));
        }

        private static bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }
    }
}
