/*
 * Password reset input: email, reset code, new password and UI type.
 */
namespace DeviceCloud.Domain
{
  public class PasswordResetVm : ViewModelBase
  {
    public string Email { get; set; }

    public string Code { get; set; }

    public string Password { get; set; }

    public UiType UiType { get; set; }
  }
}
