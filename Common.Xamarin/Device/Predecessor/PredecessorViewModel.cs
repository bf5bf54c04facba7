using Common.Xamarin.Utils;
using DeviceCloud.Domain;

namespace Common.Xamarin.Device.Predecessor
{
    /// <summary>
    /// A device that a new device of the same model can take over from.
    /// </summary>
    public class PredecessorViewModel : BindableBase
    {
        private bool _selected;

        public string name { get; set; }

        public string serialNumber { get; set; }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }
    }

    public static class PredecessorExtensions
    {
        public static PredecessorViewModel ToViewModel(this PredecessorVm predecessor)
        {
            return new PredecessorViewModel
            {
                name = predecessor.Name,
                serialNumber = predecessor.SerialNumber
            };
        }
    }
}
