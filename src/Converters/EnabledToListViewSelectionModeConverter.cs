/*
 * Turns an enabled flag into a ListView selection mode: single selection when true and no
 * selection when false.
 */
using System;
using Xamarin.Forms;

namespace WelteNor.Converters
{
    public class EnabledToListViewSelectionModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool, because null makes the unboxing cast throw.
            bool param = (bool)value;
            if (param)
                return ListViewSelectionMode.Single;
            return ListViewSelectionMode.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
