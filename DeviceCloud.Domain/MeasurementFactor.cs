/*
 * Pairs a numeric factor with the label of its unit.
 */
namespace DeviceCloud.Domain
{
    public class MeasurementFactor
    {
        public double Value { get; set; }
        public string UnitLabel { get; set; }

        public MeasurementFactor()
        {

        }

    }
}
