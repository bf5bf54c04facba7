namespace DeviceCloud.Domain
{
    // add new commands to both the enum and the array.
    public enum MelvavelCommandType
    {
        /// <summary>
        /// Method is 0 and Result is 1; these values index MelvavelCommand's Commands array.
        /// </summary>
        Method,
        Result

    }
}
