using System;
using System.Collections.Generic;
using DeviceCloud.Domain;

namespace Common.Xamarin.Report
{
    /// <summary>
    /// A request for an e-mailed report (ReportRequestVm). SerialNumber lists the devices, or the
    /// trip ids of a trip report.
    /// </summary>
    public class ReportRequestViewModel
    {
        public List<string> SerialNumber { get; set; }
        public ReportDuration Duration { get; set; }
        public ReportType ReportType { get; set; }
        public bool Summary { get; set; }
        public bool Alarm { get; set; }
        public bool Graph { get; set; }
        public bool Detail { get; set; }
        public string Recipients { get; set; }
        public DateTime RequestCreated { get; set; }
        public DateTime? CustomStartDate { get; set; }
        public DateTime? CustomEndDate { get; set; }
        public string Password { get; set; }
        public string Requestor { get; set; }
    }

    public static class ReportRequestExtensions
    {
        public static ReportRequestVm ToNetModel(this ReportRequestViewModel report)
        {
            return new ReportRequestVm
            {
                SerialNumber = report.SerialNumber,
                Duration = report.Duration,
                ReportType = report.ReportType,
                Summary = report.Summary,
                Alarm = report.Alarm,
                Graph = report.Graph,
                Detail = report.Detail,
                Recipients = report.Recipients,
                RequestCreated = report.RequestCreated,
                CustomStartDate = report.CustomStartDate,
                CustomEndDate = report.CustomEndDate,
                Password = report.Password,
                Requestor = report.Requestor
            };
        }
    }
}
