/*
 * Stand-in for the IsFitConfigPlug plug-in, holding only the device setup view that the plug-in
 * opens. The real view belongs to another plug-in that commands the devices; this one is an empty
 * placeholder page.
 */
using System.Windows.Controls;

namespace IsFitConfigPlug.Ctrl
{
    /// <summary>The device setup page: an empty placeholder.</summary>
    public class DeviceCfgView : UserControl
    {
        public DeviceCfgView()
        {
            Content = new TextBlock { Text = "Device setup" };
        }
    }
}
