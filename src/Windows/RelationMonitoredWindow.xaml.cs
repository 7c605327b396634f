/*
 * Lets an administrator choose which monitored objects a user group may see, or shows that choice
 * for a single user's group with the OK button hidden. Loading runs on a background task: it
 * fetches the group's saved relations, wraps each top-level monitored object in an
 * ObjRelateMonitored node and hands the list to the tree on the UI thread. Checking a node
 * cascades to all its descendants and up through its ancestors, and the select-all box checks or
 * clears the whole tree. On OK, each checked node of object type 2 becomes a relation record; the
 * old relations are deleted, the new ones saved, and the members' copies rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using IsFitBusiness.ObjM.Manager;
using IsFitBusiness.ObjM.Model;
using IsFitBusiness.User.jsObj;
using IsFitBusiness.User.Mananger;
using IsFitComUI.Ctrl;
using IsFitComUI.Windows;
using JalneLix.Model;
using System.Threading.Tasks;
using ISFIT_COMMON.JSONRPC;
using IsFitCommon.Common;
namespace JalneLix.Windows
{
    #region

    /// <summary>
    /// RelationMonitoredWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RelationMonitoredWindow : IsFitWindow
    {
        /// <summary>
        /// Group whose relations are shown; in user mode it is a new instance holding only that
        /// user's group id, name and type.
        /// </summary>
        private JsUserGroup userGroup;
        /// <summary>
        /// 1 when opened for a group, 2 when opened for a user; copied into each relation record
        /// built on save.
        /// </summary>
        private int relateType = 1;

        public RelationMonitoredWindow(JsUserGroup userGroup)
        {
            InitializeComponent();
            this.userGroup = userGroup;
            this.Title = string.Format(IsFitLanguageService.GetString("LNG_CustomKey2468"), userGroup.groupName);
            //用户组类型
            relateType = 1;
            LoadData();
        }

        public RelationMonitoredWindow(JsUserInfomation user)
        {
            InitializeComponent();
            userGroup = new JsUserGroup { groupId = user.groupId, groupName = user.groupName, groupType = user.groupType };
            this.Title = string.Format(IsFitLanguageService.GetString("LNG_CustomKey2469"), user.userName);
            relateType = 2;
            this.btnConfirm.Visibility = Visibility.Hidden;
            LoadData();
        }

        private bool _chkMonitoredIsEnable = true;

        /// <summary>
        /// Read by the IsEnabled binding of every checkbox in the tree template, through the
        /// window's element name.
        /// </summary>
        public bool ChkMonitoredIsEnable
        {
            set { _chkMonitoredIsEnable = value; }
            get { return _chkMonitoredIsEnable; }
        }

        /// <summary>
        /// Shows the waiting box, starts the background load and returns without waiting for it.
        /// When the group opened is the logged-in user's own group, a message is shown and the
        /// object area is disabled, so its checkboxes cannot be toggled; user mode never takes this
        /// branch.
        /// </summary>
        private void LoadData()
        {
            waitingBox.ShowWaiting();

            Task task = new Task(() => { OnTaskLoadData(); });
            task.Start();
            if (userGroup != null &&
                userGroup.groupId == UserInfoManager.Instance.LoginUserDetail.groupId &&
                relateType == 1)
            {
                this.tbkMsg.Text = IsFitLanguageService.GetString("LNG_CustomKey2470");
                this.grdObjsArea.IsEnabled = false;
            }
        }

        #region 加载中处理函数
        /// <summary>
        /// Runs on a thread-pool task, so changes to window controls are posted back through the
        /// Dispatcher. A non-null result from the relation query is an error: its message is shown
        /// and the tree is left as it was.
        /// </summary>
        private void OnTaskLoadData()
        {
            //获取用户组关联的对象
            List<JsRelateObj> lstRelateObjs = null;
            var result = UserGroupManager.Instance.GetGroupRelateObjs(userGroup.groupId, ref lstRelateObjs);
            if (result != null)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                    new Action(() =>
                    {
                        MsgBox.Error(result.ErrMessage);
                    }));
                waitingBox.HideWaiting();
                return;
            }

            //获取第一级对象树节点
            List<ObjMonitored> lstMonitoreds = GetFirstLevelMonitoreds();
            var lstRelateMonitored = new List<ObjRelateMonitored>();
            BuildRelateObjs(lstRelateObjs, lstMonitoreds, lstRelateMonitored);

            // With no top-level objects the list is empty, no node is marked selected, and the
            // tree gets an empty source.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                    new Action(() =>
                    {
                        if (lstRelateMonitored.Count > 0)
                        {
                            lstRelateMonitored[0].IsSelected = true;
                        }
                        tvRelateObjs.DataSource = lstRelateMonitored;
                        tvRelateObjs.SelectedIndex = 0;
                    }));
            waitingBox.HideWaiting();
        }

        /// <summary>
        /// Builds only root nodes (no parent), checking each when the group is an admin group or a
        /// saved relation's objId, as text, equals the object's Id; for example objId 42 matches Id
        /// "42".
        /// </summary>
        private void BuildRelateObjs(List<JsRelateObj> lstRelateObjs, List<ObjMonitored> lstMonitoreds, IList<ObjRelateMonitored> lstRelateMonitoreds)
        {
            // A group counts as admin when its name is superadmin in any letter case or its
            // groupType is 1.
            bool isAdmin = userGroup.groupName.Equals("superadmin", StringComparison.OrdinalIgnoreCase) || userGroup.groupType == 1;
            // Static members of ObjRelateMonitored, so they are shared by all nodes, replaced on
            // every load, and assigned before any node here is created.
            ObjRelateMonitored.IsAdminGroup = isAdmin;
            ObjRelateMonitored.RelateObjs = lstRelateObjs;
            if (lstMonitoreds.Count > 0)
            {
                ObjRelateMonitored relateMonitored;
                foreach (var monitored in lstMonitoreds)
                {
                    relateMonitored = new ObjRelateMonitored(monitored, null);
                    if (isAdmin || lstRelateObjs.Find(item => item.objId.ToString().Equals(monitored.Id)) != null)
                    {
                        relateMonitored.IsChecked = true;
                    }
                    lstRelateMonitoreds.Add(relateMonitored);
                }
            }
        }
        #endregion

        /// <summary>
        /// 对象树_复选框选择
        /// </summary>
        private void chkMonitored_Click(object sender, RoutedEventArgs e)
        {
            var chkBox = e.Source as CheckBox;
            var objMonitored = chkBox.DataContext as ObjRelateMonitored;
            if (chkBox != null && objMonitored != null)
            {
                // The clicked node becomes selected, then its new checked state is pushed down to
                // all descendants and up through its ancestors.
                objMonitored.IsSelected = true;
                if (chkBox.IsChecked.Value)
                {
                    SetMonitoredCheck(objMonitored, true);
                }
                else
                {
                    SetMonitoredCheck(objMonitored, false);
                }
            }
        }
        /// <summary>
        /// 对象树_刷新
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Puts the select-all box back in its cleared state before the tree is rebuilt from
            // the saved relations.
            SetSelectBoxContent(true);
            LoadData();
        }

        /// <summary>
        /// 对象树_全部选择
        /// </summary>
        private void chkSelectAll_Click(object sender, RoutedEventArgs e)
        {
            var chkBox = e.Source as CheckBox;
            var lstMonitoreds = tvRelateObjs.DataSource as IList<ObjRelateMonitored>;
            if (chkBox != null && lstMonitoreds != null)
            {
                // Checking checks every node and gives the box the cancel label; clearing unchecks
                // every node and restores the select-all label.
                if (chkBox.IsChecked.Value)
                {
                    ObjRelateMonitored.CheckNode(lstMonitoreds, true);
                    SetSelectBoxContent(false);
                }
                else
                {
                    ObjRelateMonitored.CheckNode(lstMonitoreds, false);
                    SetSelectBoxContent(true);
                }
            }
        }

        /// <summary>
        /// 权限区域_保存
        /// </summary>
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (MsgBox.Question(IsFitLanguageService.GetString("LNG_CustomKey2471")) == MessageBoxResult.Yes)
            {
                // The list returned is never empty, so lstRelateObjs[0] below always exists.
                List<JsRelateObj> lstRelateObjs = GetRelateObjs();
                if (lstRelateObjs.Count == 0)
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2472"));
                    return;
                }

                ProgressInfo info = new ProgressInfo { Title = IsFitLanguageService.GetString("LNG_CustomKey2466"), Message = IsFitLanguageService.GetString("LNG_CustomKey2473") };
                bool isSuccess = true;
                ProgressBox.Show(info,
                    progress =>
                        {
                            // Existing relations are deleted before the new set is saved; if the
                            // save then fails, the error is shown and the window stays open.
                            UserGroupManager.Instance.delRelateObjs(lstRelateObjs);
                            SendError result = UserGroupManager.Instance.SaveRelateObjs(lstRelateObjs);
                            // 通知更新成员权限缓存数据
                            if (result == null)
                            {
                                // Every entry carries the same userGroupId, so the first entry
                                // stands for the whole group when the members' copies are cleared
                                // and rebuilt.
                                UserGroupManager.Instance.delGroupUsersRelateObjs(lstRelateObjs);
                                var relateObj = lstRelateObjs[0];
                                UserGroupManager.Instance.SaveGroupUsesRelateObjs(relateObj.userGroupId.ToString());

                                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2474"));
                            }
                            else
                            {
                                isSuccess = false;
                                MsgBox.Error(result);
                            }
                        });
                // isSuccess turns false only when SaveRelateObjs returned an error inside the
                // progress callback.
                if(isSuccess)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// true gives the cleared state with the select-all label, false the checked state with the
        /// cancel label; IsChecked is written only when it differs.
        /// </summary>
        private void SetSelectBoxContent(bool isSelect)
        {
            if (isSelect)
            {
                chkSelectAll.Content = IsFitLanguageService.GetString("LNG_SelectAll");
                if (chkSelectAll.IsChecked == true)
                {
                    chkSelectAll.IsChecked = false;
                }
            }
            else
            {
                chkSelectAll.Content = IsFitLanguageService.GetString("LNG_Cancel");
                if (!chkSelectAll.IsChecked.Value)
                {
                    chkSelectAll.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// One entry per top-level item of the object configuration tree, in tree order; deeper
        /// levels are not read here.
        /// </summary>
        private List<ObjMonitored> GetFirstLevelMonitoreds()
        {
            var firstLevel = new List<ObjMonitored>();
            foreach (var item in ObjCfgManager.Instance.ObjTreeItems)
            {
                firstLevel.Add(item.MonitoredVM.Model);
            }
            return firstLevel;
        }

        /// <summary>
        /// Descendants are set first, then ancestors, both to the same new state.
        /// </summary>
        private void SetMonitoredCheck(ObjRelateMonitored objMonitored, bool isChecked)
        {
            //1、设置节点下的子节点
            SetDownwardCheck(objMonitored, isChecked);

            //2、设置节点所有父节点
            SetUpwardCheck(objMonitored, isChecked);
        }

        /// <summary>
        /// Depth-first: every descendant, at any depth, gets the same checked state; the node
        /// itself keeps the state the click gave it.
        /// </summary>
        private static void SetDownwardCheck(ObjRelateMonitored objMonitored, bool isChecked)
        {
            if (objMonitored.HasChildren)
            {
                foreach (ObjRelateMonitored item in objMonitored.NodeChildren)
                {
                    item.IsChecked = isChecked;
                    if (item.HasChildren)
                    {
                        SetDownwardCheck(item, isChecked);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the parent by PId in the tree's data source and walks upward. Checking a node
        /// always checks its parent. Unchecking clears the parent only when no other child is still
        /// checked, and stops at the first ancestor that keeps one. Example: parent P has checked
        /// children A and B; unchecking A leaves P checked because B is still checked; unchecking B
        /// then clears P and moves on to P's parent.
        /// </summary>
        private void SetUpwardCheck(ObjRelateMonitored objMonitored, bool isChecked)
        {
            var parent = ObjRelateMonitored.GetMonitoredById(tvRelateObjs.DataSource as IList<ObjRelateMonitored>, objMonitored.PId);
            if (parent != null)
            {
                if (isChecked)
                {
                    parent.IsChecked = isChecked;
                }
                else
                {
                    bool isMatch = false;
                    foreach (ObjRelateMonitored item in parent.NodeChildren)
                    {
                        if (item != objMonitored && item.IsChecked != isChecked)
                        {
                            isMatch = true;
                            break;
                        }
                    }
                    if (!isMatch)
                    {
                        parent.IsChecked = isMatch;
                    }
                    else
                    {
                        return;
                    }
                }
                // Recursion goes on only while the parent has a Parent of its own, so no lookup is
                // made above a root.
                if (parent.Parent != null)
                {
                    SetUpwardCheck(parent, isChecked);
                }
            }
        }

        /// <summary>
        /// Only checked nodes whose ObjType is 2 become relations, with objId converted from the
        /// node's ObjId; checked nodes of other types are skipped.
        /// </summary>
        private List<JsRelateObj> GetRelateObjs()
        {
            var relateObjs = new List<JsRelateObj>();
            var lstSelectMonitoreds = GetSelectMonitoreds();
            if (lstSelectMonitoreds.Count > 0)
            {
                JsRelateObj relateObj;
                foreach (var item in lstSelectMonitoreds)
                {
                    if (item.ObjType == 2)
                    {
                        relateObj = new JsRelateObj
                        {
                            objId = Convert.ToInt32(item.ObjId),
                            userGroupId = userGroup.groupId,
                            relateType = relateType
                        };
                        relateObjs.Add(relateObj);
                    }
                }
            }
            //没有选择任何对象
            if (relateObjs.Count == 0)
            {
                // With nothing checked, a single objId 0 record still carries the group id and
                // relate type.
                var relateObj = new JsRelateObj
                {
                    objId = 0,
                    userGroupId = userGroup.groupId,
                    relateType = relateType
                };
                relateObjs.Add(relateObj);
            }
            return relateObjs;
        }

        private List<ObjRelateMonitored> GetSelectMonitoreds()
        {
            var lstSelectMonitoreds = new List<ObjRelateMonitored>();
            var lstMonitoreds = tvRelateObjs.DataSource as IList<ObjRelateMonitored>;
            GetSelectMonitoreds(lstSelectMonitoreds, lstMonitoreds);
            return lstSelectMonitoreds;
        }

        /// <summary>
        /// Pre-order walk of the whole tree: a checked node is added before its children, and
        /// children are visited whether or not their parent is checked.
        /// </summary>
        private void GetSelectMonitoreds(IList<ObjRelateMonitored> lstSelectMonitoreds, IList<ObjRelateMonitored> lstMonitoreds)
        {
            foreach (var item in lstMonitoreds)
            {
                if (item.IsChecked)
                {
                    lstSelectMonitoreds.Add(item);
                }

                if (item.HasChildren)
                {
                    GetSelectMonitoreds(lstSelectMonitoreds, (IList<ObjRelateMonitored>)item.NodeChildren);
                }
            }
        }
    }
    #endregion
}
