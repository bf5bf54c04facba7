using DeviceCloud.Domain;

namespace Common.Xamarin.Report
{
    /// <summary>
    /// A request for an e-mailed report: the cloud's ReportRequestVm itself. SerialNumber lists the
    /// devices, or the trip ids of a trip report.
    /// </summary>
    public class ReportRequestViewModel : ReportRequestVm
    {
    }

    public static class ReportRequestExtensions
    {
        public static ReportRequestVm ToNetModel(this ReportRequestViewModel report) => report;
    }
}
