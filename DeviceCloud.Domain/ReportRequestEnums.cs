/*
 * Defines report kinds, durations and request states, with alias members so that variant spellings
 * parse to the same value.
 */
namespace DeviceCloud.Domain
{
    public enum ReportType
    {
        AssembledReport,
        CsvReport,
        VfcReport,
        TripPdfReport,
        TripCsvReport,
        MelvavelPdfReport,
        MelvavelCsvReport,
        PumpPdfReport,
        DataHistorianPdfReport,
        DataHistorianCsvReport,
        EncryptedPdf,
        /// <summary>
        /// Aliases share values: Enum.Parse of "pdf" or "PDF" gives AssembledReport (0), and "csv"
        /// gives CsvReport (1).
        /// </summary>
        pdf = AssembledReport,
        Pdf = AssembledReport,
        PDF = AssembledReport,
        csv = CsvReport,
        vfc = VfcReport
    }

    public enum ReportDuration
    {
        Day,
        Month,
        Year,
        Custom,
        /// <summary>
        /// CustomPeriod and custom both equal Custom (3).
        /// </summary>
        CustomPeriod = Custom,
        day = Day,
        month = Month,
        year = Year,
        custom = Custom
    }

    public enum RequestStatus
    {
        Submitted,
        Rejected,
        InProcess,
        Completed,
        Unknown
    }

}
