/*
 * Colours a task description using the same check order as TaskDescriptionConverter, so the colour
 * agrees with its label: rush is red, order is yellow and everything else is lime.
 */
using System;
using Xamarin.Forms;

namespace WelteNor.Converters
{
    public class TaskDescriptionToForegroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = (string)value;
            // Null text throws at ToUpper. Text containing both words takes the rush colour.
            if (param.ToUpper().Contains("RUSH"))
                return Color.Red;
            if (param.ToUpper().Contains("ORDER"))
                return Color.Yellow;
            if (param.ToUpper().Contains("STOCK"))
                return Color.Lime;
            return Color.Lime;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
