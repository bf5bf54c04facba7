/*
 * Holds one standard-curve entry: a concentration value with its units, its readings, a curve-fit
 * code and replicate settings.
 */
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
    public class StandardCurveModelVm
    {
        public string ConcentrationUnits { get; set; }
        public double ConcentrationValue { get; set; }
        public int CurveFit { get; set; }
        public List<ReadingVm> Readings { get; set; }
        public bool AutomaticReplicates { get; set; }
        public int ReplicateCount { get; set; }
    }
}
