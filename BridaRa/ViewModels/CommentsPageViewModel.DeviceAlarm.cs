/*
 * Adds a read-only alarm event field to the comments page view model.
 */
using Common.Xamarin.Device.Alarm;

namespace BridaRa.ViewModels
{
    public partial class CommentsPageViewModel
    {
        private readonly DeviceAlarmViewModel _deviceAlarm;
    }
}
