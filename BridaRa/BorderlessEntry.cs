/*
 * Entry subclass that adds no members, giving views a separate type to target.
 */
using Xamarin.Forms;

namespace BridaRa
{
	public class BorderlessEntry : Entry
	{
	}
}
