/*
 * Location record with address, timezone and parent link, plus the child locations, users and
 * devices under it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain
{
  public class LocationVm : ViewModelBase
  {
    [Required]
    public long AccountId { get; set; }

    [Required]
    public string Name { get; set; }

    public string Description { get; set; }

    public string Address1 { get; set; }

    public string Address2 { get; set; }

    public string City { get; set; }

    public string State { get; set; }

    public string Zip { get; set; }

    public string Country { get; set; }

    /// <summary>
    /// Range is inclusive, so 0 and 107 pass while -1 or 108 fail validation.
    /// </summary>
    [Range(0, 107)]
    public int Timezone { get; set; }

    /// <summary>
    /// A non-nullable long, so it holds 0 unless set.
    /// </summary>
    public long ParentLocationId { get; set; }

    public IEnumerable<LocationVm> ChildLocations { get; set; }

    public IEnumerable<UserVm> LocationUsers { get; set; }

    public IEnumerable<DeviceVm> Devices { get; set; }

    public bool? IsActive { get; set; }

    public bool IsTransportLocation { get; set; }
  }
}
