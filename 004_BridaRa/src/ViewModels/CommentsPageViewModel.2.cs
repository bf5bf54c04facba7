using Common.Xamarin.Device.Alarm;
using BridaRa.Services;

namespace BridaRa.ViewModels
{
    public partial class CommentsPageViewModel
    {
        private readonly DeviceAlarmViewModel _deviceAlarm;

        bool IRefreshData.IsBusy { get => IsBusy; set => IsBusy = value; }
    }
}
