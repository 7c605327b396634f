/*
 * A workbench view that hosts one permissions control, created with the view, under a localized
 * title; Control returns that same instance on every read.
 */
using ICSharpCode.SharpDevelop.Gui;
using IsFitCommon.Common;
namespace JalneLix
{
    public class PermissionsViewContent : AbstractViewContent
    {
        Permissions permissionsCtrl = new Permissions();
        public PermissionsViewContent()
        {
            SetLocalizedTitle(IsFitLanguageService.GetString("LNG_CustomKey2408"));
        }
        public override object Control
        {
            get
            {
                return permissionsCtrl;
            }
        }
    }
}
