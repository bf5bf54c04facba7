/*
 * Stored pump program with a required name, a target that is a serial number or a group name
 * depending on IsGroupProgram, block XML and program code.
 */
using System.ComponentModel.DataAnnotations;
using DeviceCloud.Domain.Attributes;

namespace DeviceCloud.Domain
{
  public class PumpProgramDocVm : DocViewModelBase
  {
    public long AccountId { get; set; }

    [Required]
    public string Name { get; set; }

    public string SerialNumberOrGroupName { get; set; }

    public bool IsGroupProgram { get; set; }

    [Skippable]
    public string ProgramBlocksXml { get; set; }

    public string ProgramCode { get; set; }

    /// <summary>
    /// Shallow copy. Every field declared here is a value or string, so the copy is independent for
    /// them.
    /// </summary>
    public object Clone()
    {
      return MemberwiseClone();
    }

    public PumpProgramDocVm Copy()
    {
      return (PumpProgramDocVm) Clone();
    }
  }
}
