/*
 * Concentration method document: adds wavelength, factor, standard curves, concentration unit and
 * a replicate re-read flag to the base method.
 */
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
  public class ConcentrationMethodDocVm : BaseMethodDocVm
  {
    public int Wavelength { get; set; }

    public double Factor { get; set; }

    public List<StandardCurveModelVm> StandardCurves { get; set; }

    public string ConcentrationUnit { get; set; }

    public bool RereadReplicates { get; set; }
  }
}
