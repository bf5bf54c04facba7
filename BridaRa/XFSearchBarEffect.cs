using Xamarin.Forms;

//This effect is added to provide the functionality within Xamarin forms
namespace BridaRa
{
	public class XFSearchBarEffect : RoutingEffect
	{
		/// <summary>
		/// The effect id must match the resolution group and effect name registered on each
		/// platform.
		/// </summary>
		public XFSearchBarEffect() : base("Control3.SearchBarEffect")
		{

		}
	}
}
