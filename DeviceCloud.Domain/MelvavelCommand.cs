namespace DeviceCloud.Domain
{
    public class MelvavelCommand
    {
        // Add new commands to both the enum and the array.
        private static readonly string[] Commands = { "Method ", "Result " };
        public MelvavelCommandType Command { get; set; }
        public string SerialNumber { get; set; }
        public string Payload { get; set; }

        /// <summary>
        /// Indexed by enum value, so enum and array order must match; strings keep a trailing
        /// space.
        /// </summary>
        public static string GetCommandString(MelvavelCommandType cmdtype)
        {
            return Commands[(int)cmdtype];
        }
    }
}
