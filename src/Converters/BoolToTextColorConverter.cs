/*
 * Maps a boolean binding value to a text colour: true gives white and false gives yellow.
 */
using System;
using Xamarin.Forms;

namespace WelteNor.Converters
{
    public class BoolToTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool, because null or any other type makes this unboxing
            // cast throw.
            bool current = (bool)value;
            if (current)
                return Color.White;
            else
                return Color.Yellow;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
