namespace DeviceCloud.Domain
{
    /// <summary>
    /// Holds only the model name of a melvavelphotometer device.
    /// </summary>
    public class MelvavelDeviceModelVm  
    {
        public string Model { get; set; }

        public MelvavelDeviceModelVm() { }

    }
}
