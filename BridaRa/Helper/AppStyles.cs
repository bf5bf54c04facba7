/*
 * Shared colour constants for the app's views. The Forms-prefixed colours are parsed from hex
 * strings and the others are built from byte triples, so the two sets are separate values. All are
 * public static fields, not readonly, so any code can reassign them.
 */
using Xamarin.Forms;

namespace BridaRa.Helper
{
    public static class AppStyles
    {
        public static Color FormsWhite = Color.FromHex("#FFFFFF");
        public static Color FormsBlue = Color.FromHex("#14AAD5");
        public static Color FormsOrange = Color.FromHex("#FF6F42");
        public static Color FormsGreen = Color.FromHex("#8DC63F");
        public static Color FormsTextGreyActive = Color.FromHex("#787878");

        public static Color White = Color.FromRgb(255, 255, 255);
        public static Color Blue = Color.FromRgb(21, 171, 214);
        public static Color Orange = Color.FromRgb(255, 112, 66);
        public static Color Green = Color.FromRgb(141, 198, 63);
        public static Color TextGreyActive = Color.FromRgb(120, 120, 120);
        public static Color LightGreyInactive = Color.FromRgb(180, 180, 180);
        public static Color HeaderBar = Color.FromRgb(242, 242, 242);
    }
}
