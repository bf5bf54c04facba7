/*
 * Carries a Melvavel method without a document or audit base. It lacks the AccountId, Username,
 * MethodSubMode and OriginalJson that MelvavelMethodDocVm holds, and it has no comparison
 * attributes.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain
{
    public class MelvavelMethodVm
    {
        public string Name { get; set; }
        /// <summary>
        /// Validation rejects a null, empty or whitespace serial number.
        /// </summary>
        [Required]
        public string SerialNumber { get; set; }
        public DateTime Date { get; set; }
        public string MethodMode { get; set; }
        /// <summary>
        /// This is an int, as in MelvavelMethodDocVm, while MelvavelResultVm stores the method id
        /// as a long.
        /// </summary>
        public int MethodId { get; set; }
        public AccessoryVm Accessory { get; set; }
        public List<StandardCurveModelVm> StandardCurves { get; set; }
        public List<KeyValuePair<string, string>> Parameters { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Whole-number wavelengths only; MelvavelMethodDocVm keeps doubles, so fractional parts
        /// cannot be represented here.
        /// </summary>
        public List<int> Wavelengths { get; set; }
        public EquationVm Equation { get; set; }

        public MelvavelMethodVm()
        { }
    }
}
