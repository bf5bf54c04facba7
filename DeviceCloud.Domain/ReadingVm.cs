/*
 * Holds one measured value with the name of its measurement mode.
 */
namespace DeviceCloud.Domain
{
    public class ReadingVm
    {
        public double Value { get; set; }
        public string MeasurementMode { get; set; }

        public ReadingVm()
        {

        }

    }
}
