/*
 * Lists user groups in a paged grid and routes the function bar's add, edit, delete, member and
 * monitored-object actions to dialogs or to the shared UserGroupManager singleton. The grid pulls
 * its rows through two callbacks wired at construction, GetQueryCondition then QueryGroupData, and
 * reloads them on search or after a confirmed add. Delete runs a chain of guards (selection,
 * super-admin name, confirmation, no members) before the manager deletes the group and its object
 * relations. Grid selection is pushed into UserGroupManager.CurrentUserGroup, the state this
 * control shares with the rest of the program.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using ISFIT_COMMON;
using ISFIT_COMMON.JSONRPC;
using IsFitBusiness.Log.LogOprObj;
using IsFitBusiness.OprLogger;
using IsFitDomain.Const;
using IsFitBusiness.User;
using IsFitBusiness.User.jsObj;
using IsFitBusiness.ManagerBase;
using IsFitBusiness.User.Mananger;

using IsFitCommon.Common;
using IsFitComUI.Ctrl;
using IsFitDomain;
using IsFitComUI.Windows;
using IsFitBusiness.Alarm.CacheManager;
using IsFitDomain.Alarm;
using JalneLix.Windows;


namespace JalneLix
{
    /// <summary>
    /// UserGroups.xaml 的交互逻辑
    /// </summary>
    public partial class UserGroups : UserControl
    {
        public UserGroups()
        {
            InitializeComponent();
            // The manager singleton is the binding context, so anything bound here reads the same
            // shared instance that DeleteUserGroup and the selection handler write to.
            this.DataContext = UserGroupManager.Instance;
            // InitEvent already triggers the first LoadData, so the grid is filled before the
            // permission rules below hide any buttons.
            InitEvent();

            UserPermissionControl();
        }

        private void InitEvent()
        {
            this.funcBar.F1_Action = this.AddUserGroup;
            this.funcBar.F2_Action = this.EditUserGroup;
            this.funcBar.F3_Action = this.DeleteUserGroup;
            this.funcBar.F4_Action = this.RelatePermission;
            this.funcBar.F5_Action = this.SearchGroupMember;
            this.funcBar.F6_Action = this.RelationMonitored;
            this.funcBar.F7_Visibility = Visibility.Collapsed;
            this.grdUserGroup.OnPageCondition = GetQueryCondition;
            this.grdUserGroup.OnPageLoadData = QueryGroupData;
            this.grdUserGroup.LoadData();
        }

        private void UserPermissionControl()
        {
            // Per-button permissions are resolved by the full type name of UserGroupsMenuCommand;
            // after that, non-admins lose the whole bar no matter which buttons that step left
            // visible.
            PermissionManager.Instance.PermissionControl(typeof(UserGroupsMenuCommand).FullName, this.funcBar);

            if (!UserInfoManager.Instance.IsAdmin)
            {
                this.funcBar.Visibility = Visibility.Collapsed;
            }
        }

        private void grdUserGroup_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Editing starts only when the original source passes the DataGridRow parent check, so
            // double-clicks that fail it do nothing.
            if (VisualDependency.IsDependencyHasParent<DataGridRow>(e.OriginalSource as DependencyObject))
            {
                this.EditUserGroup();
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            this.grdUserGroup.LoadData();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Only the filter text is cleared; the grid keeps its current rows until Search is
            // pressed again.
            this.txtGroupName.Clear();
        }

        private IEnumerable QueryGroupData(DataPageInfo pageInfo)
        {
            string sql = "select 1 ret";
            SqlManager.Instance.SQLdefineCache.TryGetValue("GetGroupByIdorName", out sql);
            // When the lookup leaves sql empty, the format step is skipped and that value goes to
            // the query unchanged.
            if (!string.IsNullOrEmpty(sql))
            {
                sql = string.Format(sql, "-1");//传入参数-1 表示查询所有用户组
            }

            // The lookup lists all groups; the name filter and group restriction that
            // GetQueryCondition built are applied to its rows.
            dynamic condition = pageInfo.QueryCondition;
            string groupName = condition.GroupName;
            int groupId = condition.GroupId;
            List<JsUserGroup> rlt = SqliteOper.Instance.GetLstFromDB<JsUserGroup>(sql)
                .Where(g => (groupId == 0 || g.groupId == groupId) && g.groupName.Contains(groupName)).ToList();

            // Rows come back as an ObservableCollection so that removing one from ItemsSource in
            // DeleteUserGroup also updates the grid on screen.
            if (rlt.Count > 0)
            {
                return new ObservableCollection<JsUserGroup>(rlt);
            }
            else
            {
                // An empty result sets the total to zero and returns null instead of an empty
                // collection.
                pageInfo.TotalNum = 0;
                return null;
            }
        }

        private bool GetQueryCondition(DataPageInfo pageInfo)
        {
            string filterText = this.txtGroupName.Text.Trim();
            int userGroupId = 0;
            // Admins keep GroupId 0; any other user is limited to the group of the logged-in
            // account.
            if (!UserInfoManager.Instance.IsAdmin)
            {
                userGroupId = UserInfoManager.Instance.LoginUserDetail.groupId;
            }

            var queryCondition = new
            {
                GroupName = filterText,
                GroupId = userGroupId,
                PageSize = pageInfo.PageSize,//一页显示数量
                PageNo = pageInfo.CurrentPage//第几页
            };
            // The condition is stored on pageInfo for the grid; returning true lets the load
            // continue.
            pageInfo.QueryCondition = queryCondition;

            return true;
        }

        private void SearchGroupMember()
        {
            JsUserGroup selectedGroup = this.grdUserGroup.SelectedItem as JsUserGroup;

            if (selectedGroup != null)
            {
                UserGroupMemberWindow dlg = new UserGroupMemberWindow(selectedGroup);
                dlg.ShowDialogExt(true);
            }
        }

        private void AddUserGroup()
        {
            UserGroupWindow dlg = new UserGroupWindow(EnumDef.Mode.Add);
            // The grid is reloaded only when the dialog returns true, so a cancelled add leaves
            // the list as it was.
            if (dlg.ShowDialogExt(true) == true)
            {
                this.grdUserGroup.LoadData();
            }
        }

        private void EditUserGroup()
        {
            JsUserGroup selectedGroup = this.grdUserGroup.SelectedItem as JsUserGroup;

            if (selectedGroup != null)
            {
                UserGroupWindow dlg = new UserGroupWindow(EnumDef.Mode.Edit);
                dlg.ShowDialogExt(true);
            }
        }

        private void DeleteUserGroup()
        {
            JsUserGroup selectedGroup = this.grdUserGroup.SelectedItem as JsUserGroup;
            if (selectedGroup == null)
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2381"));
                return;
            }
            // The name is lowered before comparing, so "SuperAdmin" or "SUPERADMIN" is refused
            // just like "superadmin".
            if (selectedGroup.groupName.ToLower().Equals("superadmin"))
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2382"));
                return;
            }

            if (MsgBox.Question(IsFitLanguageService.GetString("LNG_CustomKey2383")) == MessageBoxResult.Yes)
            {
                List<JsUserInfomation> ls = new List<JsUserInfomation>();
                // Members are looked up only after the user confirms, and any member found stops
                // the delete before the manager is called.
                UserGroupManager.Instance.GetGroupMember(selectedGroup, ref ls);
                if (ls.Count > 0)
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_GroupHaveMembers"));
                    return;
                }

                SendError ret = UserGroupManager.Instance.DeleteGroup(selectedGroup);
                // A null SendError means the delete succeeded; anything else is shown as an error
                // and the list is left untouched.
                if (ret == null)
                {
                    IList delLst = this.grdUserGroup.ItemsSource as IList;
                    if (delLst.Contains(selectedGroup))
                    {
                        delLst.Remove(selectedGroup);
                    }

                    List<JsRelateObj> relateObjs = new List<JsRelateObj>();
                    // The relation handed to delRelateObjs carries only the deleted group's id
                    // with objId 0.
                    JsRelateObj relObj = new JsRelateObj()
                    {
                        objId = 0,
                        userGroupId = selectedGroup.groupId
                    };
                    relateObjs.Add(relObj);
                    UserGroupManager.Instance.delRelateObjs(relateObjs);

                    UserGroupManager.Instance.UserGroups = null;//删除数据库时，因为缓存控件时帮定的，所以清空控件缓存。
                }
                else
                {
                    MsgBox.Error(ret);
                }
            }
        }

        private void RelatePermission()
        {
            JsUserGroup selectedGroup = this.grdUserGroup.SelectedItem as JsUserGroup;
            if (selectedGroup != null)
            {
                RelatePermissionWindow dlg = new RelatePermissionWindow(selectedGroup);
                dlg.ShowDialogExt(true);
            }
        }

        private void RelationMonitored()
        {
            JsUserGroup selectedGroup = this.grdUserGroup.SelectedItem as JsUserGroup;
            if (selectedGroup != null)
            {
                RelationMonitoredWindow dlg = new RelationMonitoredWindow(selectedGroup);
                dlg.ShowDialogExt(true);
            }
        }

        private void grdUserGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            JsUserGroup selectedGroup = this.grdUserGroup.SelectedItem as JsUserGroup;

            // A cleared selection stores null here, since the cast yields null when nothing is
            // selected.
            UserGroupManager.Instance.CurrentUserGroup = selectedGroup;
        }
    }
}
