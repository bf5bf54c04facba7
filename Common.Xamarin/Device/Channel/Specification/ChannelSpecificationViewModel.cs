/*
 * Wraps a ChannelSpecificationVm as a view-model subclass that adds no members. ToViewModel copies
 * ChannelName, DataType, Max and Min into a new instance.
 */
using DeviceCloud.Domain;

namespace Common.Xamarin.Device.Channel.Specification
{
    /// <summary>
    /// The allowed range of one channel of a device model (ChannelSpecificationVm).
    /// </summary>
    public class ChannelSpecificationViewModel : ChannelSpecificationVm
    {
    }

    public static class ChannelSpecificationExtensions
    {
        /// <summary>
        /// Any other members of the base type keep their defaults in the copy.
        /// </summary>
        public static ChannelSpecificationViewModel ToViewModel(this ChannelSpecificationVm specification)
        {
            return new ChannelSpecificationViewModel
            {
                ChannelName = specification.ChannelName,
                DataType = specification.DataType,
                Max = specification.Max,
                Min = specification.Min
            };
        }
    }
}
