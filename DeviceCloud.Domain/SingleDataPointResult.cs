/*
 * Holds one reading at one wavelength, with its measurement factor and the name of its result
 * mode.
 */
namespace DeviceCloud.Domain
{
    public class SingleDataPointResult
    {
        public double Wavelength { get; set; }
        public MeasurementFactor Factor { get; set; }
        public string ResultModeName { get; set; }
        public ReadingVm Reading { get; set; }

        public SingleDataPointResult()
        {

        }

    }
}
