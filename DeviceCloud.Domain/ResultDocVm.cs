using System;
using System.Collections.Generic;

namespace DeviceCloud.Domain
{
    /// <summary>
    /// Document form of a result: the method is held as a full MelvavelMethodDocVm object, while
    /// ResultVm carries it as a JSON string.
    /// </summary>
    public class ResultDocVm : DocViewModelBase
    {
        public string Name { get; set; }
        public long AccountId { get; set; }
        public string MethodModeName { get; set; }
        public MelvavelMethodDocVm Method { get; set; }
        public string DeviceModelName { get; set; }
        public string SerialNumber { get; set; }
        public string LocationName { get; set; }
        public bool IsDeleted { get; set; }
        public SingleDataPointResult SingleDataPointResult { get; set; }
        public MultipleDataPointResultVm MultipleDataPointResult { get; set; }
        public string Username { get; set; }
        public long MethodId { get; set; }

        public DateTime Date { get; set; }
        public List<KeyValuePair<string, string>> Parameters { get; set; }

        public DataCurve Curve { get; set; }
        public string PostConcentrationUnits { get; set; }

    }
}
