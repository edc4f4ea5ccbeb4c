/*
 * Subclasses the Xamarin.Forms Entry without adding behaviour, giving it its own type.
 */
using Xamarin.Forms;

namespace WelteNor.CustomControls
{
    public class ScannerEntry : Entry
    {
        public ScannerEntry()
        {
        }
    }
}
