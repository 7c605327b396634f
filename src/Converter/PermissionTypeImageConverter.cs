/*
 * Turns an ObjPermission into a bitmap icon chosen by Permission.type. Type 0 maps to platform, 1
 * to module, 2 to menu and 3 to button, and any other value gets a generic image. Values that are
 * not ObjPermission yield null, and ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using JalneLix.Model;

namespace JalneLix.Converter
{
    public class PermissionTypeImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var permissionObj = value as ObjPermission;
            if (permissionObj != null)
            {
                // The checks run in order and return at the first match, so a type of 5 falls
                // through to the Other image.
                if (permissionObj.Permission.type == 0)
                {
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("../../Images/platform.png", UriKind.RelativeOrAbsolute));
                }
                if (permissionObj.Permission.type == 1)
                {
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("../../Images/module.png", UriKind.RelativeOrAbsolute));
                }
                if (permissionObj.Permission.type == 2)
                {
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("../../Images/menu.png", UriKind.RelativeOrAbsolute));
                }
                if (permissionObj.Permission.type == 3)
                {
                    return new System.Windows.Media.Imaging.BitmapImage(new Uri("../../Images/button.png", UriKind.RelativeOrAbsolute));
                }
                // Each call builds a new BitmapImage, so every bound row gets its own instance.
                return new System.Windows.Media.Imaging.BitmapImage(new Uri("../../Images/Other.png", UriKind.RelativeOrAbsolute));
            }
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
