/*
 * A workbench view that hosts one user management control, created with the view, under a
 * localized title; Control returns that same instance on every read.
 */
using ICSharpCode.SharpDevelop.Gui;
using IsFitCommon.Common;
namespace JalneLix
{
    public class UsersViewContent : AbstractViewContent
    {
        Users usersCtrl = new Users();
        public UsersViewContent()
        {
            SetLocalizedTitle(IsFitLanguageService.GetString("LNG_UserManage"));
        }
        public override object Control
        {
            get
            {
                return usersCtrl;
            }
        }
    }
}
