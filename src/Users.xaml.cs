/*
 * Lists user accounts in a paged grid and runs the add, edit, password, delete, monitored-object
 * and permission actions from a function bar. The constructor applies permissions first, then
 * wires events and grid callbacks, fills the group/company tree combo and loads the grid. On each
 * load the grid uses GetQueryConditon to build a filter object and QueryUserData to fetch the
 * rows. The grid selection is copied into UserInfoManager.Instance.CurrentUserInfo, and the edit
 * and password dialogs opened here get no user argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IsFitBusiness.Cache;
using IsFitBusiness.User.jsObj;
using IsFitBusiness.User.Mananger;
using IsFitComUI.Ctrl;
using IsFitComUI.Windows;
using IsFitCommon.Common;
using IsFitDomain.Const;
using JalneLix.Windows;
using ISFIT_COMMON.JSONRPC;
using ISFIT.Common;

namespace JalneLix
{
    /// <summary>
    /// Users.xaml 的交互逻辑
    /// </summary>
    public partial class Users : UserControl
    {
        #region 构造函数

        public Users()
        {
            InitializeComponent();
            // Init must follow InitializeComponent because it touches named XAML controls
            // (funcBar, btnSearch, cmbUserGroup, grdUsers) that exist only after the markup is
            // loaded.
            Init();
        }

        #endregion

        #region 初始化

        private void Init()
        {
            //先控制权限
            UserPermissionControl();

            // InitEvent runs after the permission step, so its unconditional F6 collapse applies
            // to every user, administrators included.
            InitEvent();

            cmbUserGroup.ItemsSource = UserGroupManager.Instance.UserGroups;
            if (UserGroupManager.Instance.UserGroups.Count > 0)
            {
                // Preselecting the first entry gives GetQueryConditon a selected tree item on the
                // first load; with an empty group list nothing is selected.
                cmbUserGroup.SelectedValue = UserGroupManager.Instance.UserGroups[0].Id;
            }
            // The first load goes through the OnPageCondition and OnPageLoadData callbacks that
            // InitEvent has just registered.
            grdUsers.LoadData();
        }

        private void InitEvent()
        {
            this.btnSearch.Click += (sender, e) =>
            {
                // Search only reloads; the filter fields are read at load time by the
                // OnPageCondition callback, not here.
                grdUsers.LoadData();
            };
            //初始化对象将用户注销(退出登录)-[重置单例]
            UserInfoManager.ResetInstance();
            //编辑
            this.funcBar.F1_Action = AddUser;

            // Unlike F1 and F3 to F6, edit is not collapsed for non-admins by
            // UserPermissionControl.
            this.funcBar.F2_Action = EditUser;

            this.funcBar.F3_Action = UpdatePassword;

            this.funcBar.F4_Action = DeleteUser;

            this.funcBar.F5_Action = RelateMonitored;

            this.funcBar.F6_Action = RelationPermission;
            //初始化没有权限对象
            this.funcBar.F6_Visibility = Visibility.Collapsed;
            //绑定方法
            this.grdUsers.OnPageCondition = GetQueryConditon;
            this.grdUsers.OnPageLoadData = QueryUserData;
        }

        private void UserPermissionControl()
        {
            // The admin check below runs after PermissionControl and can only collapse buttons
            // further, never show them again.
            PermissionManager.Instance.PermissionControl(typeof(UsersMenuCommand).FullName, new Control[] { this.funcBar, this.btnSearch });
            //判断用户登录权限
            if (!UserInfoManager.Instance.IsAdmin)
            {
                // For non-admins this leaves F2 (edit) and the search button as set by
                // PermissionControl.
                funcBar.F1_Visibility = Visibility.Collapsed;
                funcBar.F3_Visibility = Visibility.Collapsed;
                funcBar.F4_Visibility = Visibility.Collapsed;
                funcBar.F5_Visibility = Visibility.Collapsed;
                funcBar.F6_Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region 事件
        private void grdUsers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens the editor only when IsDependencyHasParent reports a DataGridRow ancestor for
            // the clicked element, so double-clicks outside rows do nothing.
            if (VisualDependency.IsDependencyHasParent<DataGridRow>(e.OriginalSource as DependencyObject))
            {
                EditUser();
            }
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Reset clears the filters without reloading; the grid keeps its rows until search is
            // pressed.
            this.txtUserName.Text = string.Empty;
            this.txtRelaName.Text = string.Empty;
            this.txtPhone.Text = string.Empty;
            if (UserGroupManager.Instance.UserGroups.Count > 0)
            {
                cmbUserGroup.SelectedValue = UserGroupManager.Instance.UserGroups[0].Id;
            }
        }

        private void btnUpdatePassword_Click(object sender, RoutedEventArgs e)
        {
            // This button needs no selected row and passes 1, whereas the function-bar
            // UpdatePassword requires a selection and passes 0.
            UpdatePasswordWindow win = new UpdatePasswordWindow(1);
            win.ShowDialogExt(true);
        }

        private void grdUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            JsUserInfomation user = this.grdUsers.SelectedItem as JsUserInfomation;
            // The "as" cast yields null when nothing is selected, so deselecting also clears
            // CurrentUserInfo.
            UserInfoManager.Instance.CurrentUserInfo = user;
        }
        #endregion

        #region 方法 数据加载

        private IEnumerable QueryUserData(DataPageInfo pageInfo)
        {
            // TotalNum is reset first so that a failed query reports zero rows.
            pageInfo.TotalNum = 0;
            // The filter comes from GetQueryConditon, as UsersVM builds it for its own search.
            ObservableCollection<JsUserInfomation> lst = UserInfoManager.Instance.QueryUsers((JsUserInfomation)pageInfo.QueryCondition);
            if (lst != null)
            {
                ObservableCollection<JsUserInfomation> lstTemp = new ObservableCollection<JsUserInfomation>();
                lstTemp.AddRange(lst);
                // All returned users form one result; for example, 25 users give TotalNum 25.
                pageInfo.TotalNum = lst.Count;
                // An ObservableCollection raises change notifications, so when it is the grid's
                // ItemsSource, DeleteUser's IList.Remove updates the grid without a reload.
                return lstTemp;
            }
            else
            {
                // On a null list the user sees an error and the grid receives null.
                MsgBox.Error(IsFitLanguageService.GetString("LNG_CustomKey2364"/*"加载用户列表失败"*/));
                return null;
            }
        }
        #endregion

        #region 方法 增删改查

        /// <summary>
        /// 添加用户
        /// </summary>
        private void AddUser()
        {
            UserWindow win = new UserWindow(EnumDef.Mode.ADD);
            bool? isSuccess = win.ShowDialogExt(true);
            if (isSuccess == true)
            {
                // The grid reloads only when the dialog returns true; cancelling or a false or
                // null result leaves it as it is.
                grdUsers.LoadData();
            }
        }

        /// <summary>
        /// 编辑用户
        /// </summary>
        private void EditUser()
        {
            JsUserInfomation user = this.grdUsers.SelectedItem as JsUserInfomation;
            if (user == null)
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2365"/*"请选择需要编辑的用户！"*/));
                return;
            }
            UserWindow win = new UserWindow(EnumDef.Mode.EDIT);
            // The edit dialog returns without a reload of the grid.
            win.ShowDialogExt(true);
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        private void DeleteUser()
        {
            JsUserInfomation user = this.grdUsers.SelectedItem as JsUserInfomation;
            if (user == null)
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2366"/*"请选择需要删除的用户"*/));
                return;
            }
            // Nothing is deleted unless the user answers Yes.
            if (MsgBox.Question(IsFitLanguageService.GetString("LNG_CustomKey2367"/*"确定要删除该用户吗？"*/)) == MessageBoxResult.Yes)
            {
                SendError sendError = UserInfoManager.Instance.DeleteUser(user);
                // A null SendError counts as success; any other value is shown as the error.
                if (sendError == null)
                {
                    IList lstTemp = this.grdUsers.ItemsSource as IList;
                    // The deleted row is removed locally instead of reloading, so the other rows
                    // and the current filter stay; the Contains check avoids removing an item that
                    // is not there.
                    if (lstTemp.Contains(user))
                    {
                        lstTemp.Remove(user);
                    }
                }
                else
                {
                    MsgBox.Error(sendError);
                }
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        private void UpdatePassword()
        {
            JsUserInfomation user = this.grdUsers.SelectedItem as JsUserInfomation;
            if (user == null)
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2369"/*"请选择需要删除的用户"*/));
                return;
            }
            // Passes 0, unlike btnUpdatePassword_Click, which passes 1.
            UpdatePasswordWindow win = new UpdatePasswordWindow(0);
            win.ShowDialogExt(true);
        }

        /// <summary>
        /// 关联对象
        /// </summary>
        private void RelateMonitored()
        {
            JsUserInfomation user = this.grdUsers.SelectedItem as JsUserInfomation;
            // With no selection this returns silently, unlike edit and delete, which show a tip.
            if (user != null)
            {
                // Only a groupId above zero opens the dialog, with select-all and the monitored
                // checkbox disabled; for example, groupId 3 opens it and 0 shows the tip.
                if (user.groupId > 0)
                {
                    //设置对应的信息
                    RelationMonitoredWindow win = new RelationMonitoredWindow(user)
                    {
                        chkSelectAll = {IsEnabled = false},
                        ChkMonitoredIsEnable = false
                    };
                    win.ShowDialogExt(true);
                }
                else
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2370"/*"只能给普通用户分配可视对象资源"*/));
                }
            }
        }

        /// <summary>
        /// 关联权限
        /// </summary>
        private void RelationPermission()
        {
            JsUserInfomation user = this.grdUsers.SelectedItem as JsUserInfomation;
            if (user != null)
            {
                // Same groupId rule as RelateMonitored: a value of zero or less shows the tip.
                if (user.groupId > 0)
                {
                    //设置对应的信息
                    RelatePermissionWindow win = new RelatePermissionWindow(user);
                    win.ShowDialogExt(true);
                }
                else
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2371"/*"只能给普通用户进行模块权限配置"*/));
                }
            }
        }

        private bool GetQueryConditon(DataPageInfo pageInfo)
        {
            // A fresh filter object is built on each load, so fields from an earlier search never
            // carry over.
            JsUserInfomation jsUserInfomation = new JsUserInfomation();
            jsUserInfomation.userName = this.txtUserName.Text.Trim();
            DataTreeItem selectTreeItem = (DataTreeItem) cmbUserGroup.SelectedItem;
            // For a positive Id, a tree item with a null ObjSource is a company and any other item
            // is a group; for example, Id "7" sets companyId 7 or groupId 7. With no item selected
            // (an empty group list) the else branch below applies.
            if (selectTreeItem != null && Convert.ToInt32(selectTreeItem.Id) > 0)
            {
                if (selectTreeItem.ObjSource == null) //公司
                {

                    jsUserInfomation.companyId = Convert.ToInt32(selectTreeItem.Id);
                }
                else  //用户组
                {
                    jsUserInfomation.groupId = Convert.ToInt32(selectTreeItem.Id);
                }
            }
            else
            {
                //如果不是超级管理员，把登录用户的公司过滤出来
                if (!UserInfoManager.Instance.IsSuperAdmin)
                {
                    // With an Id of zero or less, super admins get no company or group filter,
                    // while other users are limited to their own login company.
                    jsUserInfomation.companyId = UserInfoManager.Instance.LoginUserDetail.companyId;
                }
            }
            jsUserInfomation.realName = this.txtRelaName.Text.Trim();
            jsUserInfomation.phone = this.txtPhone.Text.Trim();
            pageInfo.QueryCondition = jsUserInfomation;
            // Always returns true.
            return true;
        }
        #endregion
    }
}   
