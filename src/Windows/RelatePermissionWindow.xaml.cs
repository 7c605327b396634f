/*
 * Shows the menu permission tree for one user group, where checks can be edited and saved, or for
 * one user, where the confirm button is hidden and the tree is only viewed. Each constructor
 * records which case it serves and defers LoadData to the Loaded event. The click handlers, the
 * check propagation and the save all work on the same ObjPermission collection bound to the tree's
 * ItemsSource. Ticking a node pushes its state down to every descendant and then up through its
 * ancestors. Saving walks the tree for each checked node and sends one JsRelatePermission per node
 * for the group.
 */
using JalneLix.Model;
using IsFitBusiness.User.jsObj;
using IsFitBusiness.User.Mananger;
using IsFitComUI.Ctrl;
using IsFitComUI.Windows;
using ISFIT_COMMON.JSONRPC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using static IsFitCommon.Common.IsFitLanguageService;

namespace JalneLix.Windows
{
    /// <summary>
    /// RelatePermissionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RelatePermissionWindow : IsFitWindow
    {
        /// <summary>
        /// Set only by the group constructor; GetRelatePermissions reads its groupId, and LoadData
        /// compares it with the signed-in user's group.
        /// </summary>
        private JsUserGroup userGroup;
        /// <summary>
        /// Set only by the user constructor; UserIsSuperAdmin consults it only when userGroup is
        /// null.
        /// </summary>
        private JsUserInfomation user;

        //关联类型：1：关联组的权限；2：关联用户权限
        private int relateType;
        /// <summary>
        /// Passed to ObjPermission.OrganizationPermissionTree when the tree is built; true only in
        /// the user view.
        /// </summary>
        private bool isOnlyShowData = false;

        public RelatePermissionWindow(JsUserGroup userGroup)
        {
            this.InitializeComponent();

            relateType = 1;
            this.userGroup = userGroup;
            this.Title = string.Format(GetString("LNG_CustomKey2460"), this.userGroup.groupName);
            this.isOnlyShowData = false;

            //需要加载页面完成后再执行当前方法；否则日志中会提示控件对象还没创建
            this.Loaded += (sender, e) =>
            {
                this.LoadData();
            };
        }

        public RelatePermissionWindow(JsUserInfomation user)
        {
            this.InitializeComponent();

            relateType = 2;
            this.user = user;
            this.Title = string.Format(GetString("LNG_CustomKey2461"), user.userName);
            // With the confirm button collapsed, the user view has no route to
            // GetRelatePermissions, which needs userGroup.
            btnConfirm.Visibility = Visibility.Collapsed;
            isOnlyShowData = true;

            //需要加载页面完成后再执行当前方法；否则日志中会提示控件对象还没创建
            this.Loaded += (sender, e) =>
            {
                this.LoadData();
            };
        }

        /// <summary>
        /// Checks or clears every node in the tree at once, then relabels the box so that a checked
        /// box offers cancel and a cleared box offers select all.
        /// </summary>
        private void chkSelectAll_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chkSelectAll = e.Source as CheckBox;
            IList<ObjPermission> lstPermissions = tvRelatePermission.ItemsSource as IList<ObjPermission>;
            if (chkSelectAll != null && lstPermissions != null)
            {
                if (chkSelectAll.IsChecked.Value)
                {
                    ObjPermission.CheckNode(lstPermissions, true);
                    SetSelectBoxContent(false);
                }
                else
                {
                    ObjPermission.CheckNode(lstPermissions, false);
                    SetSelectBoxContent(true);
                }
            }
        }

        /// <summary>
        /// Resets the select-all box to its unchecked state before rebuilding, so it does not claim
        /// a state the reloaded tree lacks.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            SetSelectBoxContent(true);
            this.LoadData();
        }

        private void chkPermission_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chkPermission = e.Source as CheckBox;
            ObjPermission objPermission = chkPermission.DataContext as ObjPermission;
            if (chkPermission != null && objPermission != null)
            {
                // Through the TwoWay IsSelected binding in the item container style, this also
                // selects the clicked row.
                objPermission.IsSelected = true;
                // CheckBox toggles IsChecked before raising Click, so the TwoWay binding has
                // already written the new state into the node that propagation starts from.
                if (chkPermission.IsChecked.Value)
                {
                    this.SetPermissionCheck(objPermission, true);
                }
                else
                {
                    this.SetPermissionCheck(objPermission, false);
                }
            }
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Any answer other than Yes leaves the tree unchanged and the window open.
            MessageBoxResult result = MsgBox.Question(GetString("LNG_CustomKey2462"));
            if (result == MessageBoxResult.Yes)
            {
                List<JsRelatePermission> lstRelatePermissions = this.GetRelatePermissions();
                if (lstRelatePermissions.Count == 0)
                {
                    UIExtend.Tips(GetString("LNG_CustomKey2463"));
                    return;
                }
                // A null SendError means the save succeeded and the window closes; otherwise the
                // error is shown and the window stays open with its checks.
                SendError sendError = UserGroupManager.Instance.SaveRelatePermission(lstRelatePermissions);
                if (sendError == null)
                {
                    UIExtend.Tips(GetString("LNG_CustomKey2464"));
                    this.Close();
                }
                else
                {
                    MsgBox.Error(sendError);
                }
            }
        }

        private void miExpandAll_Click(object sender, RoutedEventArgs e)
        {
            ObjPermission.ExpandOrCollapseAllNode(tvRelatePermission.ItemsSource as IList<ObjPermission>, true);
        }

        private void miCollapseAll_Click(object sender, RoutedEventArgs e)
        {
            ObjPermission.ExpandOrCollapseAllNode(tvRelatePermission.ItemsSource as IList<ObjPermission>, false);
        }

        #region Methods

        private void LoadData()
        {
            IsFitCommon.Common.ControlExtend.RegisterMouseRightButtonDownFocus(tvRelatePermission);
            // The tree is filled later; BindPermissionTreeData posts its ItemsSource assignment
            // back to the UI thread.
            waitingBox.ShowWaiting();
            Task task = new Task(() =>
            {
                this.OnTaskLoadData();
            });
            task.Start();

            // Only the group view can match here: when the group is the signed-in user's own
            // group, a message is shown and the whole tree is disabled.
            if (this.userGroup != null && this.userGroup.groupId == UserInfoManager.Instance.LoginUserDetail.groupId)
            {
                tbkMsg.Text = GetString("LNG_CustomKey2465");
                tvRelatePermission.IsEnabled = false;
            }
        }

        /// <summary>
        /// true puts the box into the unchecked "select all" state, false into the checked "cancel"
        /// state; IsChecked is assigned only when it differs.
        /// </summary>
        private void SetSelectBoxContent(bool isSelect)
        {
            if (isSelect)
            {
                this.chkSelectAll.Content = GetString("LNG_SelectAll");
                if (this.chkSelectAll.IsChecked.Value)
                {
                    this.chkSelectAll.IsChecked = false;
                }
            }
            else
            {
                this.chkSelectAll.Content = GetString("LNG_Cancel");
                if (!this.chkSelectAll.IsChecked.Value)
                {
                    this.chkSelectAll.IsChecked = true;
                }
            }
        }

        private void SetPermissionCheck(ObjPermission objPermission, bool isChecked)
        {
            SetDownwardCheck(objPermission, isChecked);
            SetUpwardCheck(objPermission, isChecked);
        }

        /// <summary>
        /// Gives every descendant, at any depth, the same state as the clicked node; a leaf has
        /// nothing to change.
        /// </summary>
        private static void SetDownwardCheck(ObjPermission objPermission, bool isChecked)
        {
            if (objPermission.Children.Count > 0)
            {
                foreach (ObjPermission childItem in objPermission.Children)
                {
                    childItem.IsChecked = isChecked;
                    if (childItem.Children.Count > 0)
                    {
                        SetDownwardCheck(childItem, isChecked);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the parent by Pid in the whole bound tree and decides its check from its
        /// children, then climbs; at a root no parent is found and the walk ends.
        /// </summary>
        private void SetUpwardCheck(ObjPermission objPermission, bool isChecked)
        {
            ObjPermission parentPermission = ObjPermission.GetPermissionById(tvRelatePermission.ItemsSource as IList<ObjPermission>, objPermission.Pid);
            if (parentPermission != null)
            {
                bool isAllChecked = true;
                bool isAllCancled = true;
                foreach (ObjPermission childItem in parentPermission.Children)
                {
                    if (childItem.IsChecked)
                    {
                        isAllCancled = false;
                    }
                    else
                    {
                        isAllChecked = false;
                    }
                    // Once both checked and unchecked children are seen, the rest cannot change
                    // the outcome.
                    if (!isAllChecked && !isAllCancled)
                    {
                        break;
                    }
                }
                // Example with children A, B, C: checking A checks the parent; unchecking A while
                // B stays checked leaves the parent checked; unchecking B afterwards leaves all
                // cleared, so the parent is unchecked.
                if ((!isAllCancled && isChecked) || isAllCancled)
                {
                    parentPermission.IsChecked = isChecked;
                }
                // The grandparent is then judged against the parent's siblings, using the original
                // isChecked.
                SetUpwardCheck(parentPermission, isChecked);
            }
        }

        /// <summary>
        /// Runs on a task: fetches every permission and the relations of the group (for a user, the
        /// user's group); an error is shown through the Dispatcher and the tree is left as it was.
        /// </summary>
        private void OnTaskLoadData()
        {
            List<JsPermission> lstPermissions = null;
            List<JsRelatePermission> lstGroupPermissions = null;
            int groupId = this.userGroup != null ? this.userGroup.groupId : this.user.groupId;
            SendError result = PermissionManager.Instance.GetAllPermissions(ref lstPermissions)
                ?? UserGroupManager.Instance.GetGroupRelatePermissions(groupId, ref lstGroupPermissions);
            if (result != null)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                {
                    MsgBox.Error(result.ErrMessage);
                }));
                waitingBox.HideWaiting();
                return;
            }
            BindPermissionTreeData(lstPermissions, lstGroupPermissions);
            waitingBox.HideWaiting();
        }

        /// <summary>
        /// Builds the tree and marks the existing relations; a null relation list is treated as
        /// empty.
        /// </summary>
        private void BindPermissionTreeData(List<JsPermission> lstPermissions, List<JsRelatePermission> lstGroupPermissions)
        {
            if (lstGroupPermissions == null)
            {
                lstGroupPermissions = new List<JsRelatePermission>();
            }
            ObservableCollection<ObjPermission> obsPermission = ObjPermission.OrganizationPermissionTree(lstPermissions, this.isOnlyShowData);

            //超级管理员：勾选所有菜单权限
            if (UserIsSuperAdmin())
            {
                // Declared null first so that the lambda can call itself for each node's children.
                Action<IList<ObjPermission>> checkSuperAdminPermission = null;
                checkSuperAdminPermission = (lstItems) =>
                {
                    if (lstItems.Count > 0)
                    {
                        foreach (ObjPermission objPermission in lstItems)
                        {
                            objPermission.IsChecked = true;
                            checkSuperAdminPermission(objPermission.Children);
                        }
                    }
                };
                checkSuperAdminPermission(obsPermission);
            }
            else
            {
                // Ids not found in the tree are skipped; checks are set directly, so no parent or
                // child is adjusted here.
                foreach (var jsRelatePermission in lstGroupPermissions)
                {
                    ObjPermission objPermission = ObjPermission.GetPermissionById(obsPermission, jsRelatePermission.permissionId);
                    if (objPermission != null)
                    {
                        objPermission.IsChecked = true;
                    }
                }
            }

            // Posted through the Dispatcher so the ItemsSource assignment runs on the UI thread.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                tvRelatePermission.ItemsSource = obsPermission;
            }));
        }

        /// <summary>
        /// Turns every checked node into one relation tied to the group and the current relateType.
        /// </summary>
        private List<JsRelatePermission> GetRelatePermissions()
        {
            List<JsRelatePermission> lstRelatePermissions = new List<JsRelatePermission>();
            List<ObjPermission> lstSelectPermission = GetSelectPermissions();

            if (lstSelectPermission.Count > 0)
            {
                JsRelatePermission jsRelatePermission;
                foreach (ObjPermission objPermission in lstSelectPermission)
                {
                    jsRelatePermission = new JsRelatePermission()
                    {
                        permissionId = objPermission.PermisionId,
                        relateById = userGroup.groupId,
                        relateType = this.relateType
                    };
                    lstRelatePermissions.Add(jsRelatePermission);
                }
            }
            // When nothing is checked, a single entry with permissionId 0 is sent, so the list
            // still names the group and relate type and is never empty.
            if (lstRelatePermissions.Count == 0)
            {
                JsRelatePermission jsRelatePermission = new JsRelatePermission()
                {
                    permissionId = 0,
                    relateById = userGroup.groupId,
                    relateType = this.relateType
                };
                lstRelatePermissions.Add(jsRelatePermission);
            }
            return lstRelatePermissions;
        }

        /// <summary>
        /// The group decides first; the user is checked only when no group was given.
        /// </summary>
        private bool UserIsSuperAdmin()
        {
            if (this.userGroup != null)
            {
                // Matches the name "SuperAdmin" in any letter case, or a groupType of 1.
                if (this.userGroup.groupName.Equals("SuperAdmin", StringComparison.OrdinalIgnoreCase) || this.userGroup.groupType == 1)
                {
                    return true;
                }
            }
            else if (this.user != null)
            {
                if (this.user.groupName.Equals("SuperAdmin", StringComparison.OrdinalIgnoreCase) || this.user.groupType == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns an empty list when the tree has no items yet.
        /// </summary>
        private List<ObjPermission> GetSelectPermissions()
        {
            List<ObjPermission> lstSelectPermission = new List<ObjPermission>();
            
            IList<ObjPermission> lstPermissions = tvRelatePermission.ItemsSource as IList<ObjPermission>;
            this.GetSelectPermissions(lstSelectPermission, lstPermissions);

            return lstSelectPermission;
        }

        /// <summary>
        /// Walks depth-first, adding a parent before its children, so a checked parent and its
        /// checked children are all included.
        /// </summary>
        private void GetSelectPermissions(IList<ObjPermission> lstSelectPermission, IList<ObjPermission> lstPermissions)
        {
            if (lstPermissions == null)
            {
                return;
            }
            foreach (ObjPermission childPermission in lstPermissions)
            {
                if (childPermission.IsChecked)
                {
                    lstSelectPermission.Add(childPermission);
                }
                if (childPermission.Children.Count > 0)
                {
                    this.GetSelectPermissions(lstSelectPermission, childPermission.Children);
                }
            }
        }
        #endregion
    }
}
