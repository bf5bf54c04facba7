namespace BridaRa.Enums
{
    public enum GraphTimeFrame
    {
        /// <summary>
        /// Values are hours, so a timeframe casts straight to an hour count, e.g. OneMonth gives
        /// 720.
        /// </summary>
        OneDay = 24,
        OneMonth = 720, //30 days in hours
        OneYear = 8760, //365 days in hours 

    }
}
