/*
 * A workbench view that hosts one user-group management control, created with the view, under a
 * localized title; Control returns that same instance on every read.
 */
using ICSharpCode.SharpDevelop.Gui;
using IsFitCommon.Common;
namespace JalneLix
{
    public class UserGroupsViewContent : AbstractViewContent
    {
        UserGroups userGroupsCtrl = new UserGroups();
        public UserGroupsViewContent()
        {
            SetLocalizedTitle(IsFitLanguageService.GetString("LNG_UserGroupManage"));
        }
        public override object Control
        {
            get
            {
                return userGroupsCtrl;
            }
        }
    }
}
