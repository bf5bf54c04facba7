using BridaRa.Models;

namespace BridaRa.ViewModels
{
    /// <summary>
    /// The logger's live readings as shown, with their units, for example "45.2%" and "21.3°C".
    /// </summary>
    public class CurrentReading : BindableModel
    {
        private string _humidity;
        private string _temperature;

        public string Humidity
        {
            get { return _humidity; }
            set
            {
                _humidity = value;
                RaisePropertyChanged(() => Humidity);
            }
        }

        public string Temperature
        {
            get { return _temperature; }
            set
            {
                _temperature = value;
                RaisePropertyChanged(() => Temperature);
            }
        }
    }
}
