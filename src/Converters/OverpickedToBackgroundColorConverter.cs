/*
 * Chooses between two fixed hex background colours by an overpicked flag, using one colour for
 * true and the other for false.
 */
using System;
using Xamarin.Forms;

namespace WelteNor.Converters
{
    public class OverpickedToBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool, because null makes the unboxing cast throw.
            bool param = (bool)value;

            if (param)
                return Color.FromHex("#7FAB0000");


            return Color.FromHex("#7F000000");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
