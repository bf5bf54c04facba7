/*
 * Plain data holder for a country's code, name, dial code and mask.
 */
namespace BridaRa.Models
{
    public class Country
    {
        public string code { get; set; }
        public string name { get; set; }
        public string dial_code { get; set; }
        public string mask { get; set; }
    }
}
