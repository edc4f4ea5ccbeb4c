/*
 * Subclasses the Xamarin.Forms Label without adding behaviour, giving it its own type.
 */
using Xamarin.Forms;

namespace WelteNor.CustomControls
{
    public class CustomLabel : Label
    {
        public CustomLabel()
        {
        }
    }
}
