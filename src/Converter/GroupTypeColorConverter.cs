/*
 * Maps a group type to a text brush by the value's string form. "1" gives orange-red, "2" gives
 * orange and any other non-null value gives black. Null falls back to the application skin's
 * foreground brush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using IsFitComUI.Helper;

namespace JalneLix.Converter
{
    public class GroupTypeColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                if (value.ToString() == "1")
                {
                    return new SolidColorBrush(Colors.OrangeRed);
                }
                if (value.ToString() == "2")
                {
                    return new SolidColorBrush(Colors.Orange);
                }
                return new SolidColorBrush(Colors.Black);
            }
            // Null is the only case that follows the current skin; every non-null value gets a
            // fixed colour.
            return IsFitAppSkin.ForegroundBrush;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
