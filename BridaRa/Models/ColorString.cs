/*
 * Pairs display text with the colour it is drawn in.
 */
using Xamarin.Forms;

namespace BridaRa.Models
{
    public class ColorString
    {
        public string Text { get; set; }
        public Color Color { get; set ; }
    }
}
