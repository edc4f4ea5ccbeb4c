/*
 * Picks a dot colour from a cartridge colour name by matching words anywhere in it, ignoring case.
 * Black and MICR both map to gray, and a name that matches nothing gives transparent.
 */
using System;
using Xamarin.Forms;

namespace WelteNor.Converters
{
    public class CartridgeColorToDotColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = (string)value;

            // Order decides overlaps: "Light Cyan Magenta" returns cyan because that check runs
            // first. A null value throws at ToUpper.
            if (param.ToUpper().Contains("CYAN"))
                return Color.Cyan;

            if (param.ToUpper().Contains("MAGENTA"))
                return Color.Magenta;

            if (param.ToUpper().Contains("YELLOW"))
                return Color.Yellow;

            if (param.ToUpper().Contains("BLACK"))
                return Color.Gray;

            if (param.ToUpper().Contains("MICR"))
                return Color.Gray;

            return Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
