/*
 * Gives the status of a report request, with when that status last changed and a message.
 */
using System;

namespace DeviceCloud.Domain
{
    public class ReportRequestResponseVm : ViewModelBase
    {
        public ReportRequestVm Request { get; set; }
        public RequestStatus Status { get; set; }
        public DateTime StatusChanged { get; set; }
        public string StatusMessage { get; set; }


        public ReportRequestResponseVm() { }

    }
}
