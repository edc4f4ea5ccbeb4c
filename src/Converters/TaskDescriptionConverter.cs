/*
 * Reduces a task description to one of three labels by matching words anywhere in it, ignoring
 * case.
 */
using System;
using Xamarin.Forms;

namespace WelteNor.Converters
{
    public class TaskDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = (string)value;
            // RUSH is tested before ORDER, so "Rush order" gives RUSH. Text matching neither word
            // gives STOCK, and null throws at ToUpper.
            if (param.ToUpper().Contains("RUSH"))
                return "RUSH";
            if (param.ToUpper().Contains("ORDER"))
                return "ORDER";
            return "STOCK";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
