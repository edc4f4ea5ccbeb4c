/*
 * Formats a number's text without trailing fractional zeros. Text without a dot, and text that
 * fails to parse, comes back unchanged.
 */
using System;
using Xamarin.Forms;

namespace WelteNor.Converters
{
    public class RemoveDecimalsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null stays null rather than becoming an empty string.
            if (value == null)
                return null;

            string param = value.ToString();

            try
            {
                // Only text containing a dot is parsed, so "12" and "12,50" come back untouched.
                if (param.Contains("."))
                {
                    decimal decParam = System.Convert.ToDecimal(param);
                    // The format keeps up to eighteen fractional digits and drops trailing zeros.
                    // Under a dot-decimal culture, "1.500" becomes "1.5" and "2.00" becomes "2".
                    return decParam.ToString("0.##################");
                }
                else
                {
                    return param;
                }
            }
            catch (Exception)
            {
                // A parse failure, such as "1.2.3", returns the original text instead of throwing.
                return param;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
