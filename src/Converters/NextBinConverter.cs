/*
 * Shows a bin code unchanged, or a fixed notice when the code is null or empty.
 */
using System;
using Xamarin.Forms;

namespace WelteNor.Converters
{
    public class NextBinConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string value makes this cast throw. Null passes through the cast and is caught
            // by the check below.
            string param = (string)value;
            if (param == null || param.Length == 0 )
                return "NO INVENTORY AVAILABLE";
            return param;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
