/*
 * Agency record with contact name, email and postal address, all optional strings with no
 * validation attributes, on top of ViewModelBase.
 */
namespace DeviceCloud.Domain
{
  public class AgencyVm : ViewModelBase
  {
    public string AgencyName { get; set; }

    public string ContactEmail { get; set; }

    public string ContactFirstName { get; set; }

    public string ContactLastName { get; set; }

    public string Address1 { get; set; }

    public string Address2 { get; set; }

    public string City { get; set; }

    public string State { get; set; }

    public string Zip { get; set; }
  }
}
