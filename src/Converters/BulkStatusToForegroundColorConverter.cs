/*
 * Turns a BulkStatus into a foreground colour so stock availability reads at a glance: All is
 * lime, Some is yellow and None is red.
 */
using System;
using Xamarin.Forms;

namespace WelteNor.Converters
{
    public class BulkStatusToForegroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed BulkStatus, because the cast throws on null.
            var param = (WelteNor.Models.Data.API.Navision.Tables.SelvaRen.BulkStatus)value;
            switch (param)
            {
                case WelteNor.Models.Data.API.Navision.Tables.SelvaRen.BulkStatus.All:
                    return Color.Lime;
                case WelteNor.Models.Data.API.Navision.Tables.SelvaRen.BulkStatus.Some:
                    return Color.Yellow;
                case WelteNor.Models.Data.API.Navision.Tables.SelvaRen.BulkStatus.None:
                    return Color.Red;
            }
            // Any value not matched by the cases above falls through the switch and shows lime,
            // the same as All.
            return Color.Lime;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
