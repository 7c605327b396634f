/*
 * Chooses the icon for a monitored-object entry. An entry with no monitored object gets a range
 * bitmap. Otherwise the template catalog is compared, ignoring case, with three things in turn:
 * the NVR catalog setting, then "CHANNEL", then the template's area flag. The first match picks
 * the icon, and the generic device image is the fallback. Values that are not ObjRelateMonitored
 * yield null.
 */
using System;
using System.Linq;
using System.Windows.Data;
using JalneLix.Model;
using IsFitBusiness.Platform;
using System.Windows.Media.Imaging;
using ICSharpCode.Core;

namespace JalneLix.Converter
{
    public class MonitoredImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var monitoredObj = value as ObjRelateMonitored;
            // PropertyService returns "NVR" when the key is not set.
            var macNvrPicType = PropertyService.Get<string>("WorthMactypeNVRPic", "NVR");
            if (monitoredObj != null)
            {
                if (monitoredObj.ObjMonitored == null)
                {
                    return new BitmapImage(new Uri("../../Images/range.png", UriKind.RelativeOrAbsolute));
                }
                else
                {
                    // When the setting is empty, all three special checks are skipped and every
                    // object gets the device image.
                    if (!string.IsNullOrEmpty(macNvrPicType))
                    {
                        // Contains is a substring test on the setting, so one setting can cover
                        // several catalogs: "NVR,DVR" matches a catalog of "dvr".
                        if (macNvrPicType.ToUpper().Contains(monitoredObj.ObjMonitored.Template.Catalog.ToUpper()))
                        {
                            return "/IsFitComUI;component/Imgs/nvr_32.png";
                        }
                        if (monitoredObj.ObjMonitored.Template.Catalog.ToUpper() == "CHANNEL")
                        {
                            return "/IsFitComUI;component/Imgs/channel.png";
                        } 
                        if(monitoredObj.ObjMonitored.Template.IsArea)
                        {
                            return "/IsFitComUI;component/Imgs/station_32.png";
                        }
                    }

                    return "/IsFitComUI;component/Imgs/device.png";
                }
            }
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
