/*
 * A workbench view that hosts one business settings control under a localized title; the control
 * is created with the view, and Control returns that same instance on every read.
 */
using ICSharpCode.SharpDevelop.Gui;
using IsFitCommon.Common;
using JalneLix.Ctrl.Config;

namespace JalneLix
{
    public class BusinessConfigViewContent : AbstractViewContent
    {
        BusinessConfig businessConfig = new BusinessConfig();
        public BusinessConfigViewContent()
        {
            SetLocalizedTitle(IsFitLanguageService.GetString("LNG_CustomKey2323"));
        }
        public override object Control
        {
            get
            {
                return businessConfig;
            }
        }
    }
}
