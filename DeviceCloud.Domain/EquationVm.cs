/*
 * Equation type name, its numeric factors and the concentration unit of the result.
 */
using System.Collections.Generic;
using DeviceCloud.Domain.Attributes;

namespace DeviceCloud.Domain
{
  public class EquationVm
  {
    public string EquationType { get; set; }

    [Skippable]
    public List<double> Factors { get; set; }

    public string ConcentrationUnit { get; set; }
  }
}
