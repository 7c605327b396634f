/*
 * View model for the user administration screen: it owns the user list control and the group tree
 * control, keeps the selected group, and holds the list of users shown. On creation it hides the
 * group and admin buttons for users who are not administrators, loads the groups and all users,
 * and binds each command to a private handler. Selecting a tree node reloads the users of that
 * group, while Search and a confirmed new user rebuild the list from the filter text boxes. The
 * selected group and the user chosen for editing are passed to dialogs through the shared
 * UserGroupManager and UserInfoManager instances rather than as constructor arguments.
 */
using IsFitBusiness.Cache;
using IsFitBusiness.User.Mananger;
using IsFitBusiness.User.jsObj;
using IsFitCommon.Common;
using IsFitComUI.Windows;
using IsFitDomain.Const;
using EasyCommon;
using JalneLix.Windows;
using ISFIT_COMMON.JSONRPC;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalneLix
{
	public class UsersVM : ObservableObject
	{
        /// <summary>
        /// Null means no group is selected, which the handlers treat as "all users".
        /// </summary>
        private JsUserGroup m_CurrentUserGroup;
        public JsUserGroup CurrentUserGroup
        {
            get
            {
                return this.m_CurrentUserGroup;
            }
            set
            {
                if (this.m_CurrentUserGroup != value)
                {
                    this.m_CurrentUserGroup = value;
                }
                // Every assignment, including null and unchanged values, is copied into the shared
                // manager; EditUserGroup opens its dialog without passing the group, so this copy
                // is what ties the dialog to the selection.
                UserGroupManager.Instance.CurrentUserGroup = value;
                RaisePropertyChanged("CurrentUserGroup");
            }
        }

        private List<DataTreeItem> userGroups;

        public List<DataTreeItem> UserGroups
        {
            get
            {
                // Returns an empty list instead of null before any groups have been assigned.
                if (userGroups == null)
                {
                    userGroups = new List<DataTreeItem>();
                }
                return userGroups;
            }
            set
            {
                // The refresh handlers assign the manager's list again; the change notification
                // fires even when the same list instance is assigned, so the bound tree reloads.
                this.userGroups = value;
                RaisePropertyChanged("UserGroups");
            }
        }
        /// <summary>
        /// Both controls are created with the view model, so the constructor can hide their buttons
        /// before they are shown.
        /// </summary>
        private UsersCtrl m_UsersControl = new UsersCtrl();
        public UsersCtrl UsersControl
        {
            get { return m_UsersControl; }
        }

        private UserGroupsCtrl m_UserGroupsControl = new UserGroupsCtrl();
        public UserGroupsCtrl UserGroupsControl
        {
            get { return m_UserGroupsControl; }
        }

        private ObservableCollection<JsUserInfomation> m_lstUsers = new ObservableCollection<JsUserInfomation>();
        public ObservableCollection<JsUserInfomation> lstUsers
        {
            get
            {
                return m_lstUsers;
            }
            // LoadData replaces the whole collection through this setter, while selection changes
            // and deletions change the existing collection in place.
            set
            {
                if (m_lstUsers != value)
                {
                    m_lstUsers = value;
                }
                RaisePropertyChanged("lstUsers");
            }
        }
		/// <summary>
		/// Administration buttons are hidden only for non-admin users; the commands are still
		/// created and remain bound.
		/// </summary>
		public UsersVM()
		{
			// 如果是普通用户则隐藏管理功能按钮
            if (!UserInfoManager.Instance.IsAdmin)
            {
                UserGroupsControl.Visibility = Visibility.Collapsed;
                UsersControl.btnAdd.Visibility = Visibility.Collapsed;
                UsersControl.btnRelateObj.Visibility = Visibility.Collapsed;
                UsersControl.btnRelatePermission.Visibility = Visibility.Collapsed;
            }

            //加载用户组
            this.UserGroups = UserGroupManager.Instance.UserGroups;

            //用户组树 菜单
            AddUserGroupCmd = new RelayCommand(AddUserGroup);
            EditUserGroupCmd = new RelayCommand(EditUserGroup);
            DelUserGroupCmd = new RelayCommand(DelUserGroup);
            //选中
            SelectionChangedCmd = new RelayCommand<ExCommandParameter>((x) =>
            {
                this.objTree_SelectionChanged(x.Sender, x.Args as SelectionChangedEventArgs);
            });

			//搜索
            SearchCmd = new RelayCommand(Search);
            //重置
			ResetCmd = new RelayCommand(Reset);
            //创建用户
            AddUserCmd = new RelayCommand(AddUser);
            //重置用户密码
            UpdatePasswordCmd = new RelayCommand(UpdatePassword);
            //关联对象
            RelationMonitoredCmd = new RelayCommand(RelationMonitored);
            //关联功能
            RelatePermissionCmd = new RelayCommand(RelatePermission);

            // "-1" stands for "no group" here and in the selection handler, and is the same value
            // LoadData sends as groupId.
            List<JsUserInfomation> lstUser = UserInfoManager.Instance.QueryUsers("-1");
            ISFIT.Common.CommonFunction.AddRange(lstUsers, lstUser);
		}

        /// <summary>
        /// 关联功能
        /// </summary>
        private void RelatePermission()
        {
            // Both relation dialogs need a selected group and show a localized tip instead when
            // there is none.
            if (this.CurrentUserGroup == null)
            {
                IsFitComUI.Ctrl.UIExtend.Tips(IsFitCommon.Common.IsFitLanguageService.GetString("LNG_CustomKey2495"));
                return;
            }
            RelatePermissionWindow window = new RelatePermissionWindow(this.CurrentUserGroup);
            window.ShowDialogExt(true);
        }

        /// <summary>
        /// 关联对象
        /// </summary>
        private void RelationMonitored()
        {
            if (this.CurrentUserGroup == null)
            {
                IsFitComUI.Ctrl.UIExtend.Tips(IsFitCommon.Common.IsFitLanguageService.GetString("LNG_CustomKey2495"));
                return;
            }
            RelationMonitoredWindow window = new RelationMonitoredWindow(this.CurrentUserGroup);
            window.ShowDialogExt(true);
        }

        private void AddUser()
        {
            UserWindow window = new UserWindow(EnumDef.Mode.New);
            bool? result = window.ShowDialogExt(true);
            // Only a true dialog result reloads the list; null or false (cancelled) leaves it as
            // it is.
            if (result != null && (bool)result) //确定创建用户
            {
                LoadData();
            }
        }

        /// <summary>
        /// 重置查询条件
        /// </summary>
		private void Reset()
		{
            // Only clears the filter fields; the list is not reloaded until Search runs.
            UsersControl.txtUserName.Text = string.Empty;
            UsersControl.txtRelaName.Text = string.Empty;
            UsersControl.txtPhone.Text = string.Empty;
		}

		private void Search()
		{
            //查询用户
            LoadData();
		}

		private void objTree_SelectionChanged(object sender,SelectionChangedEventArgs e)
		{
            //接收选中的值
			if (e.AddedItems != null && e.AddedItems.Count > 0)
			{
                // Only the first newly selected node is used.
                DataTreeItem temp = e.AddedItems[0] as DataTreeItem;

                if (temp.ObjSource != null)
                {
                    // A node whose source is not a JsUserGroup leaves the previous group selected,
                    // and the list then reloads for that group.
                    if (temp.ObjSource is JsUserGroup)
                    {
                        CurrentUserGroup = temp.ObjSource as JsUserGroup;
                    }
                }
                else
                {
                    CurrentUserGroup = null;
                }

                // Selecting a node ignores the filter text boxes; only LoadData applies them.
                List<JsUserInfomation> lstUser = null;
                if (CurrentUserGroup != null)
                {
                    UserGroupManager.Instance.GetGroupMember(CurrentUserGroup, ref lstUser);
                }
                else
                {
                    lstUser = UserInfoManager.Instance.QueryUsers("-1");
                }
                // The existing collection is cleared and refilled rather than replaced, so no
                // change notification for lstUsers is raised.
                lstUsers.Clear();
                ISFIT.Common.CommonFunction.AddRange(lstUsers, lstUser);
            }
		}

		#region 分组

		public ICommand SelectionChangedCmd { get; set; }
		/// <summary>
		/// 添加 分组
		/// </summary>
        public ICommand AddUserGroupCmd { get; set; }
		/// <summary>
		/// 编辑 分组
		/// </summary>
        public ICommand EditUserGroupCmd { get; set; }
		/// <summary>
		/// 删除 分组
		/// </summary>
        public ICommand DelUserGroupCmd { get; set; }

		/// <summary>
		/// 删除分组
		/// </summary>
        private void DelUserGroup()
		{
            if (CurrentUserGroup == null)
            {
                IsFitComUI.Ctrl.UIExtend.Tips(IsFitCommon.Common.IsFitLanguageService.GetString("LNG_CustomKey2381"));
                return;
            }
            // The superadmin group cannot be deleted; the name is compared in lower case, so
            // "SuperAdmin" is blocked as well.
            if (CurrentUserGroup.groupName.ToLower().Equals("superadmin"))
            {
                IsFitComUI.Ctrl.UIExtend.Tips(IsFitCommon.Common.IsFitLanguageService.GetString("LNG_CustomKey2382"));
                return;
            }
            if (MsgBox.Question(IsFitCommon.Common.IsFitLanguageService.GetString("LNG_CustomKey2383")) == MessageBoxResult.Yes)
            {
                // A null SendError means success: the selection and its member list are cleared
                // and the group tree is reloaded from the manager's rebuilt list.
                SendError ret = UserGroupManager.Instance.DeleteGroup(CurrentUserGroup);
                if (ret == null)
                {
                    CurrentUserGroup = null;
                    lstUsers.Clear();
                    UserGroupManager.Instance.UserGroups = null;
                    this.UserGroups = UserGroupManager.Instance.UserGroups;
                }
                else
                {
                    MsgBox.Error(ret);
                }
            }
		}

		/// <summary>
		/// 编辑分组
		/// </summary>
        private void EditUserGroup()
		{
			if (CurrentUserGroup != null)
			{
				// The dialog gets no group argument; the selection reaches it only through the
				// manager's CurrentUserGroup set above.
				UserGroupWindow window = new UserGroupWindow(EnumDef.Mode.Edit);
				bool? ret = window.ShowDialogExt(true);
                if (ret != null && (bool)ret)
                {
                    this.UserGroups = UserGroupManager.Instance.UserGroups;
                }
			}
			else
			{
				IsFitComUI.Ctrl.UIExtend.Tips("请先选中要编辑的分组!");
			}
		}

		/// <summary>
		/// 添加分组
		/// </summary>
        private void AddUserGroup()
		{
            UserGroupWindow window = new UserGroupWindow(EnumDef.Mode.New);
            bool? ret = window.ShowDialogExt(true);
            if (ret != null && (bool)ret)
            {
                this.UserGroups = UserGroupManager.Instance.UserGroups;
            }
		}
		#endregion

		#region 用户操作
		public ICommand SearchCmd { get; set; }
		public ICommand ResetCmd { get; set; }
        public ICommand AddUserCmd { get; set; }
		public ICommand UpdatePasswordCmd { get; set; }
		public ICommand RelationMonitoredCmd { get; set; }
		public ICommand RelatePermissionCmd { get; set; }
		#endregion

        internal void EditUser(object o)
        {
            if (o != null)
            {
                // The chosen user is handed to the dialog through the shared CurrentUserInfo; if
                // no user in the list matches the id, null is set. The list is not reloaded after
                // the dialog closes.
                UserInfoManager.Instance.CurrentUserInfo = lstUsers.Where(x => x.userId == o.ToString()).FirstOrDefault();
                UserWindow userWindow = new UserWindow(EnumDef.Mode.Edit);
                userWindow.ShowDialogExt(true);
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            // Empty text boxes send empty strings, and groupId -1 is sent when no group is
            // selected.
            JsUserInfomation query = new JsUserInfomation();
            query.userName = UsersControl.txtUserName.Text.Trim();
            query.realName = UsersControl.txtRelaName.Text.Trim();
            query.phone = UsersControl.txtPhone.Text.Trim();
            if (CurrentUserGroup != null)
            {
                query.groupId = CurrentUserGroup.groupId;
            }
            else
            {
                query.groupId = -1;
            }
            // Replaces the collection through the setter so that bound views pick up the new
            // instance.
            lstUsers = UserInfoManager.Instance.QueryUsers(query);
        }

        public void ResetPassword(object o)
        {
            if (o != null)
            {
                // Selects the row's user in the shared manager first, then opens the password
                // dialog with argument 0.
                UserInfoManager.Instance.CurrentUserInfo = lstUsers.Where(x => x.userId == o.ToString()).FirstOrDefault();
                UpdatePasswordWindow window = new UpdatePasswordWindow(0);
                window.ShowDialogExt(true);
            }
        }

        public void DeleteUser(object o)
        {
            if (o != null)
            {
                JsUserInfomation item = lstUsers.Where(x => x.userId == o.ToString()).FirstOrDefault();

                if (MsgBox.Question(IsFitCommon.Common.IsFitLanguageService.GetString("LNG_CustomKey2367")) == MessageBoxResult.Yes)
                {
                    // A null SendError means success, and only then is the row removed from the
                    // list; otherwise the error is shown and the row stays.
                    SendError result = UserInfoManager.Instance.DeleteUser(item);
                    if (result == null)
                        lstUsers.Remove(item);
                    else
                        MsgBox.Error(result);
                }
            }
        }

        /// <summary>
        /// 修改当前操作人员密码
        /// </summary>
        private void UpdatePassword()
        {
            // Opened with argument 1 and without choosing a user first, unlike ResetPassword.
            UpdatePasswordWindow window = new UpdatePasswordWindow(1);
            window.ShowDialogExt(true);
        }
	}
}
