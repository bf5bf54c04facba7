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
    /// Collects checks (IsNumber) and corrections (RoundToNearest, RangeClamp, applied in the order
    /// given) for one entry.
    /// </summary>
    public class EntryValidationBuilder
    {
        private readonly Entry _entry;
        private readonly List<Func<string, bool>> _checks = new List<Func<string, bool>>();
        private readonly List<Func<double, double>> _corrections = new List<Func<double, double>>();
        private EntryValidationMode _mode = EntryValidationMode.Always;
        private string _lastAccepted;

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
            _checks.Add(text => TryParse(text, out _));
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
            _lastAccepted = _entry.Text;
            _entry.TextChanged += OnTextChanged;
            _entry.Completed += OnEditingEnded;
            _entry.Unfocused += OnEditingEnded;
        }

        /// <summary>
        /// Applies the corrections to a number given as text; text that is no number comes back as
        /// it is.
        /// </summary>
        private string Correct(string text)
        {
            if (!TryParse(text, out var value))
            {
                return text;
            }

            foreach (var correction in _corrections)
            {
                value = correction(value);
            }

            return value.ToString(CultureInfo.CurrentCulture);
        }

        private bool Passes(string text)
        {
            foreach (var check in _checks)
            {
                if (!check(text))
                {
                    return false;
                }
            }

            return true;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue;
            if (_mode == EntryValidationMode.HardValidation && !IsPartial(text) && !Passes(text))
            {
                _entry.Text = e.OldTextValue;
                return;
            }

            if (Passes(text))
            {
                _lastAccepted = text;
            }
        }

        private void OnEditingEnded(object sender, EventArgs e)
        {
            var text = _entry.Text;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var corrected = Passes(text) ? Correct(text) : _lastAccepted;
            if (corrected != text)
            {
                _entry.Text = corrected;
            }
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
