/*
 * Adds a user account or edits the manager's current user through a modal dialog, in the mode
 * given to the constructor. Init builds a working user object, binds it as DataContext and fills
 * the group combo box from UserGroupManager. In Edit mode it also hides the password fields and
 * locks the group. The confirm handler runs CheckForm first. CheckForm validates the fields and
 * writes groupId, password and passwordExpiry onto the object, then checks that the user name is
 * unique. Only after that does SavaData ask for confirmation, check the logged-in user's rights
 * and send the add or edit request. On a successful edit it copies the result back to
 * CurrentUserInfo and closes with DialogResult true.
 */
using IsFitBusiness.Cache;
using IsFitBusiness.User.jsObj;
using IsFitBusiness.User.Mananger;
using IsFitCommon.Common;
using IsFitComUI.Ctrl;
using IsFitComUI.Windows;
using IsFitDomain.Const;
using ISFIT.Common;
using System;
using System.Windows;

namespace JalneLix.Windows
{
    /// <summary>
    /// UserWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserWindow : IsFitWindow
    {
        /// <summary>
        /// 弹窗模式
        /// </summary>
        EnumDef.Mode mode;

        /// <summary>
        /// 用户信息
        /// </summary>
        JsUserInfomation userInfo;

        #region 构造函数
        /// <summary>
        /// The mode must be Add or Edit. Otherwise userInfo stays null and Init fails when it reads
        /// groupId.
        /// </summary>
        public UserWindow(EnumDef.Mode mode)
        {
            InitializeComponent();
            this.mode = mode;
            Init();
            this.Loaded += (sender, e) =>
            { 
                SetFocus();
            };
        }
        #endregion

        #region 私有方法
        void Init()
        {
            if(mode == EnumDef.Mode.Add)
            {
                Title = IsFitLanguageService.GetString("LNG_CustomKey2486");//新增用戶
                userInfo = new JsUserInfomation();
                userInfo.userName = string.Empty;
            }
            else if (mode == EnumDef.Mode.Edit)
            {
                Title = IsFitLanguageService.GetString("LNG_CustomKey2489");//編輯用戶
                // Edit works on a clone, so cancelling leaves CurrentUserInfo unchanged. Values
                // are copied back only after EditUser succeeds.
                userInfo = SerializableObject.Clone(UserInfoManager.Instance.CurrentUserInfo);
                // The password cannot be changed in this dialog when editing. CheckForm sends an
                // empty password in that mode instead.
                tbkPassword.Visibility = Visibility.Hidden;
                txtPassword.Visibility = Visibility.Hidden;
                tbkPasswordTips.Visibility = Visibility.Hidden;
                // The group is locked when editing, but CheckForm still reads the selected item to
                // fill groupId. The preselected value below therefore matters in this mode.
                cmbUserGroup.IsEnabled = false;
            }

            cmbUserGroup.ItemsSource = UserGroupManager.Instance.UserGroups;
            // SelectedValue is set from groupId as a string, so it matches items only if the
            // combo's value path yields string ids.
            cmbUserGroup.SelectedValue = userInfo.groupId.ToString();
            this.DataContext = userInfo;

            txtUserName.Text = userInfo.userName;   
        }

        /// <summary>
        /// 光标定位用户名末尾
        /// </summary>
        void SetFocus()
        {
            txtUserName.Focus();
            txtUserName.SelectionStart = userInfo.userName.Length;
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // CheckForm does more than validate: it also writes groupId, password and
            // passwordExpiry onto userInfo that SavaData then sends.
            if(CheckForm())
            {
                SavaData();
            }
        }

        /// <summary>
        /// 保存信息
        /// </summary>
        void SavaData()
        {
            if (MsgBox.Question(IsFitLanguageService.GetString("LNG_CustomKey2490")) == MessageBoxResult.Yes)//"確定要保存信息嗎？")
            {
                ISFIT_COMMON.JSONRPC.SendError err = null;
                if (mode == EnumDef.Mode.Add)
                {
                    if (userInfo != null)
                    {
                        err = UserInfoManager.Instance.AddUser(userInfo);
                        // The relation is saved only when AddUser reports no error. Its own result
                        // is not checked, so it does not affect DialogResult.
                        if (err == null) UserInfoManager.Instance.AddUserSaveUserDevRela(userInfo.groupId.ToString(), userInfo.userId.ToString());
                    }
                }
                else if (mode == EnumDef.Mode.Edit)
                {
                    // The rights check runs only when editing someone else's record. A user may
                    // always edit their own record, and Add mode has no check here.
                    if(userInfo != null && UserManager.Instance.UserId != userInfo.userId)
                    {
                        // A login name of "ADMIN" in any letter case skips the check. Other users
                        // need groupType 1 or 2; for example, 0 or 3 is refused.
                        if (UserInfoManager.Instance.LoginUserDetail.userName.ToUpper() != "ADMIN")
                        {
                            if (UserInfoManager.Instance.LoginUserDetail.groupType == 0 || UserInfoManager.Instance.LoginUserDetail.groupType > 2)
                            {
                                UIExtend.Tips("普通用户无法修改非自身信息！");
                                return;
                            }
                        }
                    }
                    err = UserInfoManager.Instance.EditUser(userInfo);
                }

                if (err == null)
                {
                    if (mode != EnumDef.Mode.Add)
                    {
                        // The group name is taken from the combo's display Name, so
                        // CurrentUserInfo shows a name that matches its groupId after the copy.
                        DataTreeItem select = cmbUserGroup.SelectedItem as DataTreeItem;
                        if (select != null)
                        {
                            userInfo.groupName = select.Name;
                        }

                        CommonFunction.CopyPropertyValue(userInfo, UserInfoManager.Instance.CurrentUserInfo);
                    }
                    DialogResult = true;
                }
                else
                {
                    MsgBox.Error(err);
                }
            }
        }

        bool CheckForm()
        {
            // Trim needs each of these fields to be non-null. Checks run in order, and the first
            // failure focuses its control and returns false.
            if (string.IsNullOrEmpty(userInfo.userName.Trim()))
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_UserNameCannotEmpty"));//"用戶帳號不能爲空");//
                txtUserName.Focus();
                return false;
            }
            if (string.IsNullOrEmpty(userInfo.realName.Trim()))
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2492"));//"用戶姓名不能爲空");
                txtRealName.Focus();
                return false;
            }
            if (string.IsNullOrEmpty(userInfo.phone.Trim()))
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2493"));//"手機號碼不能爲空");
                txtPhone.Focus();
                return false;
            }
            if (!CommonFunction.IsPhone(userInfo.phone.Trim()))
            {
                UIExtend.Tips("手機號碼格式錯誤");
                txtPhone.Focus();
                return false;
            }
            // Email is optional. An empty or whitespace-only value passes, and only a non-empty
            // value must pass IsEmail.
            if (!string.IsNullOrEmpty( userInfo.email.Trim()) && !CommonFunction.IsEmail(userInfo.email.Trim()))
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2453"));//"郵箱地址格式錯誤");
                txtEmail.Focus();
                return false;
            }
            // The direct cast throws if the selected item is not a DataTreeItem. A null selection,
            // or an item whose ObjSource is null, is rejected with a tip.
            DataTreeItem select = (DataTreeItem)cmbUserGroup.SelectedItem;
            if(select == null || select.ObjSource == null)
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2494"));//"請選擇用戶組");
                cmbUserGroup.Focus();
                return false;
            }
            // The item's Id is converted to an int, and values below 1 are refused. For example,
            // an Id of "0" gives 0 and fails.
            userInfo.groupId = Convert.ToInt32(select.Id);
            
            if (userInfo.groupId < 1)
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2495"));//"用戶組編號異常");
                cmbUserGroup.Focus();
                return false;
            }

            if(mode == EnumDef.Mode.Add)
            {
                // The password is trimmed before it is stored. The expiry is set to midnight three
                // months from today, in "yyyy-MM-dd 00:00:00" form.
                userInfo.password = txtPassword.Password.Trim();
                userInfo.passwordExpiry = DateTime.Now.AddMonths(3).ToString("yyyy-MM-dd 00:00:00");
                if (string.IsNullOrEmpty(userInfo.password.Trim()))
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2496"));//"用戶密碼不能爲空");
                    txtPassword.Focus();
                    return false;
                }
            }
            else
            {
                // 密码为空
                userInfo.password = string.Empty;
                // 到期时间为空
                if (string.IsNullOrEmpty(userInfo.passwordExpiry))
                {
                    // When editing, a user with no stored expiry gets a fresh three-month one. An
                    // existing expiry is blanked rather than resent.
                    userInfo.passwordExpiry = DateTime.Now.AddMonths(3).ToString("yyyy-MM-dd 00:00:00");
                }
                else
                {
                    // 不用修改
                    userInfo.passwordExpiry = string.Empty;
                }
            }
            // This runs last, after groupId, password and expiry have been written onto userInfo.
            // If it fails, those values stay on the object and are recomputed on the next click.
            if(UserInfoManager.Instance.IsUserNameExist(userInfo))
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2497"));//"用戶帳號已存在，請修改");
                txtUserName.Focus();
                return false;
            }
            return true;
        }

        #endregion
    }
}
