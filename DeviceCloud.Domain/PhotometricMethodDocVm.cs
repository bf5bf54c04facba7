/*
 * Photometric method document: the base method fields plus one wavelength.
 */
namespace DeviceCloud.Domain
{
  public class PhotometricMethodDocVm : BaseMethodDocVm
  {
    public int Wavelength { get; set; }
  }
}
