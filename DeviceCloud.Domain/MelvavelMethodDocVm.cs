/*
 * Stores a Melvavel method as a document with its owner, device serial number, mode, accessory,
 * standard curves, parameters, wavelengths and equation. Attributes set how the change comparison
 * treats each member: Accessory and Equation are compared as submodels, while the standard curves
 * and parameters are left out.
 */
using DeviceCloud.Domain.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DeviceCloud.Domain
{
    public class MelvavelMethodDocVm : DocViewModelBase
    {
        public string Name { get; set; }
        public long AccountId { get; set; }
        /// <summary>
        /// DataAnnotations validation rejects a null, empty or whitespace serial number.
        /// </summary>
        [Required]
        public string SerialNumber { get; set; }
        public string Username { get; set; }
        public DateTime Date { get; set; }
        public string MethodMode { get; set; }
        public string MethodSubMode { get; set; }
        public int MethodId { get; set; }

        #region   Comparable
        [ComparableSubmodel]
        public AccessoryVm Accessory { get; set; }
        #endregion

        [Skippable]
        public List<StandardCurveModelVm> StandardCurves { get; set; }

        [Skippable]
        public List<KeyValuePair<string, string>> Parameters { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Wavelengths are doubles here but ints in MelvavelMethodVm, so fractional values cannot be
        /// held there.
        /// </summary>
        public List<double> Wavelengths { get; set; }

        [ComparableSubmodel]
        public EquationVm Equation { get; set; }

        public string OriginalJson { get; set; }



    }

}
