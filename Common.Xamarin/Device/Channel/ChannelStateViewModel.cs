/*
 * Holds one channel's latest reading for display, built from a ChannelStateVm by ToViewModel.
 * Alias, selection and the two colours raise PropertyChanged through SetProperty, so a bound
 * screen redraws when they change; the other properties are plain and raise nothing.
 */
using System;
using Common.Xamarin.Utils;
using DeviceCloud.Domain;
using Xamarin.Forms;

namespace Common.Xamarin.Device.Channel
{
    /// <summary>
    /// The latest reading of one channel (ChannelStateVm) with the alias and colours a screen shows
    /// it in.
    /// </summary>
    public class ChannelStateViewModel : BindableBase
    {
        private string _alias;
        private ChannelSelection _channelSelection;
        private Color _channelTitleColor;
        private Color _channelReadingColor;

        /// <summary>
        /// Plain auto-properties: setting these after binding sends no change notice, so a screen
        /// keeps the old value.
        /// </summary>
        public string Name { get; set; }

        public string Reading { get; set; }

        public DateTime Timestamp { get; set; }

        public AlarmState AlarmState { get; set; }

        public string DataType { get; set; }

        public string UnitLabel { get; set; }

        /// <summary>
        /// Starts equal to Name (see ToViewModel) and is replaced once settings supply an alias.
        /// </summary>
        public string Alias
        {
            get => _alias;
            set => SetProperty(ref _alias, value);
        }

        public ChannelSelection ChannelSelection
        {
            get => _channelSelection;
            set => SetProperty(ref _channelSelection, value);
        }

        public Color ChannelTitleColor
        {
            get => _channelTitleColor;
            set => SetProperty(ref _channelTitleColor, value);
        }

        public Color ChannelReadingColor
        {
            get => _channelReadingColor;
            set => SetProperty(ref _channelReadingColor, value);
        }
    }

    public static class ChannelStateExtensions
    {
        /// <summary>
        /// A null channelState throws NullReferenceException. ChannelSelection stays Unselected,
        /// the first enum member, and both colours keep their default values for the caller to set.
        /// </summary>
        public static ChannelStateViewModel ToViewModel(this ChannelStateVm channelState)
        {
            return new ChannelStateViewModel
            {
                Name = channelState.Name,
                // Shown until the device's settings give the channel an alias (the graph binds it through SensorToChannelNamingConverter, which needs a value).
                Alias = channelState.Name,
                Reading = channelState.Reading,
                Timestamp = channelState.Timestamp,
                AlarmState = channelState.AlarmState,
                DataType = channelState.DataType,
                UnitLabel = channelState.UnitLabel
            };
        }
    }
}
