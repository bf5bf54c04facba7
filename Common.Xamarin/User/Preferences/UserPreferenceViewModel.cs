/*
 * Maps a user's per-data-type unit preference between the cloud UserPreferenceVm and
 * UserPreferenceViewModel, and translates the numeric UomId to and from the app's temperature and
 * pressure enums. Reading goes through GetUomEnum and GetPressureUomEnum, which fall back to
 * Celsius and millibars for any id they don't name. Writing goes through the UpdateUom overloads,
 * which set id, unit name and label together via SetUnit. The extension methods copy every field
 * one to one, renaming only UoMId to UomId.
 */
using DeviceCloud.Domain;

namespace Common.Xamarin.User.Preferences
{
    /// <summary>
    /// A user's unit for one data type (UserPreferenceVm). UomId is an entry of the cloud's unit
    /// table: 6 Celsius (C), 7 Fahrenheit (F), 8 relative humidity (%), 11 millibars (mb), 12 inches
    /// of mercury (inHg), 13 millimetres of mercury (mmHg), 17 ppm CO2, 18 %CO2.
    /// </summary>
    public class UserPreferenceViewModel
    {
        /// <summary>
        /// Only the five ids used by the mappings below get constants. The humidity and CO2 ids
        /// have no constant and are never produced by UpdateUom.
        /// </summary>
        private const int CelsiusUomId = 6;
        private const int FahrenheitUomId = 7;
        private const int MillibarsUomId = 11;
        private const int InchesMercuryUomId = 12;
        private const int MillimetersMercuryUomId = 13;

        public long Id { get; set; }
        public long UserId { get; set; }
        public string DataTypeName { get; set; }
        public string UnitName { get; set; }
        public string UnitLabel { get; set; }
        public int UomId { get; set; }
        public int Resolution { get; set; }

        /// <summary>
        /// Fahrenheit for unit 7, otherwise Celsius.
        /// </summary>
        public UnitOfMeasure GetUomEnum()
        {
            // Example: UomId 8 (humidity) or an unset 0 also yields Celsius; only 7 yields
            // Fahrenheit.
            return UomId == FahrenheitUomId ? UnitOfMeasure.Fahrenheit : UnitOfMeasure.Celsius;
        }

        /// <summary>
        /// Inches of mercury for unit 12, millimetres of mercury for 13, otherwise millibars.
        /// </summary>
        public PressureUnitOfMeasure GetPressureUomEnum()
        {
            // Celsius id 6 and every other non-pressure id also fall to the default and read as
            // millibars.
            switch (UomId)
            {
                case InchesMercuryUomId:
                    return PressureUnitOfMeasure.InchesMercury;
                case MillimetersMercuryUomId:
                    return PressureUnitOfMeasure.MillimetersMercury;
                default:
                    return PressureUnitOfMeasure.Millibars;
            }
        }

        /// <summary>
        /// Sets the temperature unit: Fahrenheit gives unit 7, anything else unit 6.
        /// </summary>
        public void UpdateUom(UnitOfMeasure unitOfMeasure)
        {
            // Metric and Imperial both take the else branch. For example, UnitOfMeasure.Imperial
            // sets UomId 6, UnitName "Celsius" and label "C".
            if (unitOfMeasure == UnitOfMeasure.Fahrenheit)
            {
                SetUnit(FahrenheitUomId, "Fahrenheit", "F");
            }
            else
            {
                SetUnit(CelsiusUomId, "Celsius", "C");
            }
        }

        public void UpdateUom(PressureUnitOfMeasure pressureUnitOfMeasure)
        {
            // Any value other than the two mercury units, including Millibars itself or an
            // undefined cast value, sets unit 11.
            switch (pressureUnitOfMeasure)
            {
                case PressureUnitOfMeasure.InchesMercury:
                    SetUnit(InchesMercuryUomId, "Inches Mercury", "inHg");
                    break;
                case PressureUnitOfMeasure.MillimetersMercury:
                    SetUnit(MillimetersMercuryUomId, "Millimeters Mercury", "mmHg");
                    break;
                default:
                    SetUnit(MillibarsUomId, "Millibars", "mb");
                    break;
            }
        }

        /// <summary>
        /// Assigning the three fields only together keeps UnitName and UnitLabel matched to UomId.
        /// Id, UserId, DataTypeName and Resolution are left unchanged.
        /// </summary>
        private void SetUnit(int uomId, string unitName, string unitLabel)
        {
            UomId = uomId;
            UnitName = unitName;
            UnitLabel = unitLabel;
        }
    }

    public static class UserPreferenceExtensions
    {
        public static UserPreferenceViewModel ToViewModel(this UserPreferenceVm preference)
        {
            return new UserPreferenceViewModel
            {
                Id = preference.Id,
                UserId = preference.UserId,
                DataTypeName = preference.DataTypeName,
                UnitName = preference.UnitName,
                UnitLabel = preference.UnitLabel,
                UomId = preference.UoMId,
                Resolution = preference.Resolution
            };
        }

        public static UserPreferenceVm ToNetModel(this UserPreferenceViewModel preference)
        {
            return new UserPreferenceVm
            {
                Id = preference.Id,
                UserId = preference.UserId,
                DataTypeName = preference.DataTypeName,
                UnitName = preference.UnitName,
                UnitLabel = preference.UnitLabel,
                UoMId = preference.UomId,
                Resolution = preference.Resolution
            };
        }
    }
}
