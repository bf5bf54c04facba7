/*
 * Carries a Melvavel result whose method is a JSON string serialized under the name "method", plus
 * device, location, user, single or multiple data-point readings and parameters.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DeviceCloud.Domain.Attributes;

namespace DeviceCloud.Domain
{
    public class ResultVm
    {
        public string Name { get; set; }
        public long AccountId { get; set; }
        public string MethodModeName { get; set; }
        [JsonProperty("method")]
        public string MethodJSON { get; set; }
        public string DeviceModelName { get; set; }
        /// <summary>
        /// Validation rejects a null, empty or whitespace serial number.
        /// </summary>
        [Required]
        public string SerialNumber { get; set; }
        public string LocationName { get; set; }
        public bool IsDeleted { get; set; }
        public SingleDataPointResult SingleDataPointResult { get; set; }
        public MultipleDataPointResultVm MultipleDataPointResult { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// Declared here because the class has no base type.
        /// </summary>
        public long Id { get; set; }

        public DateTime Date { get; set; }
        public List<KeyValuePair<string, string>> Parameters { get; set; }

    }
}
