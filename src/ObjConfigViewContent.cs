/*
 * A workbench view that hosts one device setup control. Its title is passed as a resource
 * reference for the workbench to resolve, while the other views pass an already localized string.
 */
using ICSharpCode.SharpDevelop.Gui;
using IsFitConfigPlug.Ctrl;

namespace JalneLix
{
    public class ObjConfigViewContent : AbstractViewContent
    {
        public DeviceCfgView cfgCtrl = new DeviceCfgView();
        public ObjConfigViewContent()
        {
            SetLocalizedTitle("${res:RALSALIA.MainMenu.SystemManage.DeviceManagement}");
        }
        public override object Control
        {
            get
            {
                return cfgCtrl;
            }
        }
    }
}
