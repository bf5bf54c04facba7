namespace BridaRa.ViewModels
{
    /// <summary>
    /// The logger's live readings as shown, with their units, for example "45.2%" and "21.3°C".
    /// </summary>
    public class CurrentReading
    {
        public string Humidity { get; set; }

        public string Temperature { get; set; }
    }
}
