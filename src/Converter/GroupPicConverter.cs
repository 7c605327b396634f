/*
 * Chooses the icon path for a bound item. A JsUserGroup gets the user-group image, and any other
 * value, null included, gets the open-folder image. Conversion is one-way, and ConvertBack throws.
 */
using System;
using System.Windows.Data;
using IsFitBusiness.User.jsObj;
//处理根据节点或列表绑定到控件的解析转换类
namespace JalneLix.Converter
{
    public class GroupPicConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is JsUserGroup)
            {
                return "/IsFitComUI;component/Imgs/usergroup.png";
            }
            return "/IsFitComUI;component/Imgs/fileopen.png";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
