/*
 * A routing effect that Xamarin.Forms resolves, by the id "Control3.ListViewEffect", to a platform
 * effect.
 */
using Common.Xamarin;
using Xamarin.Forms;

	namespace BridaRa.Effects
	{
		public class NestedListEffect : RoutingEffect
		{
			public NestedListEffect() : base("Control3.ListViewEffect")
			{
				
			}
		}
	}
