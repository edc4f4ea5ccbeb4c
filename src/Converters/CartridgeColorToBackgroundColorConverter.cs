/*
 * Picks a background colour from a cartridge colour name by matching the words cyan, magenta or
 * yellow anywhere in it, ignoring case. Any other name, black included, gets one fixed fallback
 * colour.
 */
using System;
using Xamarin.Forms;

namespace WelteNor.Converters
{
    public class CartridgeColorToBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = (string)value;

            // Checks run in order and the first match wins, so "Cyan/Yellow" gets the cyan colour.
            // A null value throws at ToUpper.
            if (param.ToUpper().Contains("CYAN"))
                return Color.FromHex("#5F00FFFF");
            if (param.ToUpper().Contains("MAGENTA"))
                return Color.FromHex("#5FFF00FF");
            if (param.ToUpper().Contains("YELLOW"))
                return Color.FromHex("#5FFFFF00");


            return Color.FromHex("#7F000000");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
