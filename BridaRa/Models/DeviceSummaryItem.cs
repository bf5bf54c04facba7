/*
 * Flattens a device's channel summaries into six fixed bindable slots, Channel1 to Channel6, so a
 * layout can bind to each slot directly. Each slot builds a new SummaryReading on every read. For
 * example, with two channels, Channel1 and Channel2 are visible, while Channel3 to Channel6 are
 * hidden, have null text and use the default colour.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace BridaRa.Models
{
    public class DeviceSummaryItem
    {
        public string SummaryName { get; set; }
        public ObservableCollection<ChannelSummaryItem> Channels { get; set; }

        public SummaryReading Channel1 => GetSummaryReading(0);
        public SummaryReading Channel2 => GetSummaryReading(1);
        public SummaryReading Channel3 => GetSummaryReading(2);
        public SummaryReading Channel4 => GetSummaryReading(3);
        public SummaryReading Channel5 => GetSummaryReading(4);
        public SummaryReading Channel6 => GetSummaryReading(5);

        private SummaryReading GetSummaryReading(int channelIndex)
        {
            // Guards both a null collection and a slot index past the end, so no index exception
            // can occur.
            if (Channels == null || channelIndex >= Channels.Count)
            {
                return new SummaryReading(false, null);
            }

            // After the guard this flag is always true.
            return new SummaryReading(Channels.Count > channelIndex, Channels[channelIndex]);
        }
    }

    /// <summary>
    /// Wraps one channel summary, or none, for binding. A null item gives null texts and
    /// default(Color).
    /// </summary>
    public class SummaryReading
    {
        private readonly ChannelSummaryItem _summaryItem;

        public SummaryReading(bool readingVisible, ChannelSummaryItem summaryItem)
        {
            ReadingVisible = readingVisible;
            _summaryItem = summaryItem;
        }

        public bool ReadingVisible { get; }

        public string Reading24Data => _summaryItem?.Reading24.Text;
        public Color Reading24Color => _summaryItem?.Reading24.Color ?? default(Color);

        public string Reading30Data => _summaryItem?.Reading30.Text;
        public Color Reading30Color => _summaryItem?.Reading30.Color ?? default(Color);
    }
}
