/*
 * Shows a bound element only to administrators. The bound value and parameter are ignored: the
 * result is Visible when UserInfoManager reports IsAdmin and Collapsed otherwise. ConvertBack
 * throws.
 */
using System;
using System.Windows.Data;
using IsFitBusiness.User.Mananger;
using System.Windows;

namespace JalneLix.Converter
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!UserInfoManager.Instance.IsAdmin)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
