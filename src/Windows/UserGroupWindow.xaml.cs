/*
 * Creates a user group or edits the manager's current one through a modal dialog, depending on the
 * mode given to the constructor. Init prepares a working group object and makes it the window's
 * DataContext. The confirm handler checks that the name is not empty and not taken, and only then
 * calls SaveData. SaveData checks the logged-in user's rights, asks for confirmation, and sends an
 * add or edit request through UserGroupManager. On success it copies an edit back to
 * CurrentUserGroup, clears the cached group list, and closes with DialogResult true.
 */
using IsFitBusiness.User.jsObj;
using IsFitBusiness.User.Mananger;
using IsFitCommon.Common;
using IsFitComUI.Ctrl;
using IsFitComUI.Windows;
using IsFitDomain.Const;
using ISFIT.Common;
using System.Collections.Generic;
using System.Windows;

namespace JalneLix.Windows
{
    /// <summary>
    /// UserGroupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserGroupWindow : IsFitWindow
    {
        /// <summary>
        /// 弹窗模式
        /// </summary>
        EnumDef.Mode mode = EnumDef.Mode.Add;

        /// <summary>
        /// 用户组信息
        /// </summary>
        JsUserGroup userGroup;

        #region 构造函数
        /// <summary>
        /// The mode must be Add or Edit. Any other value leaves userGroup null, so Init fails when
        /// it reads groupName.
        /// </summary>
        public UserGroupWindow(EnumDef.Mode mode)
        {
            InitializeComponent();
            this.mode = mode;
            Init();
            // Focus is set on Loaded rather than here because the text box cannot take keyboard
            // focus before the window is shown.
            this.Loaded += (sender, e) =>
            {
                SetFocus();
            };
        }
        #endregion

        #region 私有方法
        void Init()
        {
            if (mode == EnumDef.Mode.Add)
            {
                Title = IsFitLanguageService.GetString("LNG_CustomKey2501");//"新增組";
                userGroup = new JsUserGroup();
                userGroup.groupName = string.Empty;
            }
            else if (mode == EnumDef.Mode.Edit)
            {
                Title = IsFitLanguageService.GetString("LNG_CustomKey2502");//"編輯組";
                // Edit works on a clone of CurrentUserGroup, so a cancelled dialog leaves the
                // shared object unchanged. SaveData copies the values back only after a successful
                // save.
                userGroup = SerializableObject.Clone(UserGroupManager.Instance.CurrentUserGroup);
            }
            this.DataContext = userGroup;

            txtGroupName.Text = userGroup.groupName;
            // The name box is locked for the group named "superadmin" (in any letter case) and for
            // any group whose groupType is 1. This stops those groups from being renamed here.
            if (userGroup.groupName.ToLower().Equals("superadmin") || userGroup.groupType == 1)
            {
                txtGroupName.IsEnabled = false;
            }
        }

        /// <summary>
        /// 光标定位组名末尾
        /// </summary>
        void SetFocus()
        {
            txtGroupName.Focus();
            // Add mode sets groupName to an empty string, so the caret starts at 0. In Edit mode
            // it lands after the last character of the existing name.
            txtGroupName.SelectionStart = userGroup.groupName.Length;
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // A whitespace-only name passes this check, because only null and empty strings are
            // rejected.
            if (string.IsNullOrEmpty(userGroup.groupName))
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2503"));//請設置組名
                txtGroupName.Focus();
                return;
            }
            // The name is checked against the server on every click, so a duplicate created
            // elsewhere since the dialog opened is still caught.
            if (IsGroupNameExist())
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2505"));//該組名稱已存在
                txtGroupName.Focus();
                return;
            }

            SaveData();
        }

        /// <summary>
        /// 保存信息
        /// </summary>
        void SaveData()
        {
            // A login name of "ADMIN" in any letter case skips the rights check. Every other user
            // needs groupType 1 or 2. For example, groupType 3 is blocked, and so is 0.
            if (UserInfoManager.Instance.LoginUserDetail.userName.ToUpper() != "ADMIN")
            {
                if (UserInfoManager.Instance.LoginUserDetail.groupType == 0 || UserInfoManager.Instance.LoginUserDetail.groupType > 2)
                {
                    UIExtend.Tips("普通用户无法修改组信息！");
                    return;
                }
            }
            if (MsgBox.Question(IsFitLanguageService.GetString("LNG_CustomKey2506")) == MessageBoxResult.Yes)//確定要保存信息嗎？
            {
                try
                {
                    ISFIT_COMMON.JSONRPC.SendError err = null;
                    if (mode == EnumDef.Mode.Add)
                    {
                        // New groups are always saved as type 3, whatever the form holds.
                        userGroup.groupType = 3;//普通组
                        err = UserGroupManager.Instance.AddGroup(userGroup);
                    }
                    else if (mode == EnumDef.Mode.Edit)
                    {
                        err = UserGroupManager.Instance.EditGroup(userGroup);
                    }

                    if (err == null)
                    {
                        // Only Edit has a shared current group to refresh; a newly added group has
                        // none.
                        if (mode != EnumDef.Mode.Add)
                        {
                            CommonFunction.CopyPropertyValue(userGroup, UserGroupManager.Instance.CurrentUserGroup);
                        }
                        // The cached list is cleared after every successful save, so that it no
                        // longer holds the list from before this change.
                        UserGroupManager.Instance.UserGroups = null;
                        DialogResult = true;
                    }
                    else
                    {
                        MsgBox.Error(err);
                    }
                }
                catch (System.Exception ex)
                {
                    // A thrown exception is shown as a save failure and the dialog stays open. An
                    // error returned without an exception is shown through MsgBox.Error(err)
                    // instead.
                    MsgBox.Error(IsFitLanguageService.GetString("LNG_CustomKey2507"), ex);//保存信息失敗
                }
            }
        }

        /// <summary>
        /// 判断当前组名是否存在
        /// </summary>
        /// <returns></returns>
        bool IsGroupNameExist()
        {
            // LoadGroups receives the typed name. Matches are then compared exactly, so letter
            // case matters, and the group's own groupId is skipped. For example, editing group 5
            // named "A" and receiving {5, "A"} back is not a clash, but {7, "A"} is.
            List<JsUserGroup> groups = UserGroupManager.Instance.LoadGroups(userGroup.groupName);
            if (groups != null)
            {
                foreach (var item in groups)
                {
                    if (item.groupName == userGroup.groupName && item.groupId != userGroup.groupId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
