/*
 * Converts a cloud DeviceModelVm into a DeviceModelViewModel. It copies the id and model name,
 * then converts each channel specification with that specification's own ToViewModel, keeping
 * their order.
 */
using System.Linq;
using Common.Xamarin.Device.Channel.Specification;
using DeviceCloud.Domain;

namespace Common.Xamarin.Device.Model
{
    /// <summary>
    /// A device model (DeviceModelVm) with its channel specifications in channel order.
    /// </summary>
    public class DeviceModelViewModel
    {
        public long Id { get; set; }
        public string Model { get; set; }
        public ChannelSpecificationViewModel[] ChannelSpecifications { get; set; }
    }

    public static class DeviceModelExtensions
    {
        public static DeviceModelViewModel ToViewModel(this DeviceModelVm deviceModel)
        {
            // A null specification list becomes an empty array, so a model converted here never
            // carries a null ChannelSpecifications.
            return new DeviceModelViewModel
            {
                Id = deviceModel.Id,
                Model = deviceModel.Model,
                ChannelSpecifications = deviceModel.ChannelSpecifications?
                    .Select(specification => specification.ToViewModel())
                    .ToArray() ?? new ChannelSpecificationViewModel[0]
            };
        }
    }
}
