/*
 * Keyboard return-key styles, numbered from zero in declaration order, with Default first.
 */
namespace Melvavel.Renderers
{
    public enum ReturnKeyTypes
    {
        Default,
        Go,
        Google,
        Join,
        Next,
        Route,
        Search,
        Send,
        Yahoo,
        Done,
        EmergencyCall,
        Continue
    }
}
