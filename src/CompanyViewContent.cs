/*
 * A workbench view that wraps one company view control, created with the view; both the public
 * view field and Control return that same instance.
 */
using ICSharpCode.SharpDevelop.Gui;
using IsFitCommon.Common;
using JalneLix.Ctrl.Company;

namespace JalneLix
{
    public class CompanyViewContent : AbstractViewContent
    {
        public CompanyView view = new CompanyView();
        public CompanyViewContent()
        {
            SetLocalizedTitle(IsFitLanguageService.GetString("LNG_CustomKey2400"));
        }
        public override object Control
        {
            get
            {
                return view;
            }
        }

    }
}
