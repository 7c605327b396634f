/*
 * Edits the permission tree of modules (type 0 and 1), menus (type 2), buttons (type 3) and
 * context-menu entries (type 4), with a detail form on the right. Selecting a node shows a cloned
 * copy of its JsPermission in the form, so edits touch the tree only after Save succeeds on the
 * server. Add, delete and save go through PermissionManager first, and the local tree and the menu
 * configuration in SystemMenuManager are updated only when the server returns no error. Dragging a
 * menu node onto a type 1 node moves it under that node and stores the new parent in the same way.
 */
using IsFitBusiness.User.jsObj;
using IsFitCommon.Common;
using IsFitComUI.Ctrl;
using IsFitComUI.Windows;
using JalneLix.Manager;
using JalneLix.Model;
using ISFIT.Common;
using ISFIT.Common.Config.Model;
using ISFIT_COMMON.JSONRPC;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IsFitBusiness.User.Mananger;
using IsFitDomain.Interface;
using IsFitCommon.Res;
namespace JalneLix
{
    /// <summary>
    /// 权限管理
    /// </summary>
    public partial class Permissions : UserControl
    {
        /// <summary>
        /// Root collection of tree nodes; every lookup by id, local delete and expand/collapse
        /// walks down from here.
        /// </summary>
        private ObservableCollection<ObjPermission> obsPermissions;
        /// <summary>
        /// Menu node picked up for dragging; set on left mouse down over a type 2 node and cleared
        /// on mouse up, so it is non-null only while a drag is in progress.
        /// </summary>
        private ObjPermission moveOriginalPermission;
        /// <summary>
        /// Localized placeholder text for the name box; a name equal to it is rejected by
        /// CheckPermission as if nothing had been typed.
        /// </summary>
        string permissionInputTipName = IsFitLanguageService.GetString("LNG_CustomKey2338");

        public Permissions()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            // Permission control is applied on Loaded rather than here, and it runs again each
            // time the control is loaded.
            this.Loaded += (sender, e) =>
                {
                    UserPermissionControl();
                };
            BindComboBoxSource();

            // Toolbar keys: F1 adds a child of the selected node, F3 deletes it and F4 reloads the
            // lists; the detail bar's F1 saves the form.
            funcBar.F1_Action = AddPermission;
            funcBar.F3_Action = DeletePermission;
            funcBar.F4_Action = RefreshPermission;

            funcDetailBar.F1_Action = Save;

            ControlExtend.RegisterMouseRightButtonDownFocus(tvPermissions);
            LoadData();
        }

        private void UserPermissionControl()
        {
            // Passes both toolbars and the tree's context menu to PermissionManager together with
            // the full type name of PermissionsMenuCommand, so the permission rules for that
            // command are applied to these controls.
            PermissionManager.Instance.PermissionControl(typeof(PermissionsMenuCommand).FullName, new Control[] { this.funcBar, this.funcDetailBar,this.tvPermissions.ContextMenu });
        }

        private void tvPermissions_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var item = e.NewValue;
            if (item != null)
            {
                ObjPermission objPermission = item as ObjPermission;
                if (objPermission != null)
                {
                    // The form is bound to a clone, so typing in it leaves the tree node unchanged
                    // until SavePermission copies the values back after a successful save.
                    ShowPermissionDetail(IsFitCommon.Common.SerializableObject.Clone<JsPermission>(objPermission.Permission));
                }

            }
        }

        private void menuExpandAll_Click(object sender, RoutedEventArgs e)
        {
            ObjPermission.ExpandOrCollapseAllNode(obsPermissions, true);
        }

        private void menuCollapseAll_Click(object sender, RoutedEventArgs e)
        {
            ObjPermission.ExpandOrCollapseAllNode(obsPermissions, false);
        }

        private void menuItemAdd_Click(object sender, RoutedEventArgs e)
        {
            this.AddPermission();
        }

        private void menuItemADelete_Click(object sender, RoutedEventArgs e)
        {
            this.DeletePermission();
        }

 
        private void cmbDllName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // The assembly combo lists the keys of SystemMenuManager.ClassInfos, so the selected
            // item is the key whose class list fills the class combo; clearing the selection
            // empties that list.
            IPermissionControlInfo key = cmbDllName.SelectedItem as IPermissionControlInfo;
            if (key != null)
            {
                cmbClassName.ItemsSource = SystemMenuManager.GetDllClass(key.AssemblyName);
            }
            else
            {
                cmbClassName.ItemsSource = null;
            }

            
        }



        /// <summary>
        /// 绑定下拉列表集合数据信息
        /// </summary>
        private void BindComboBoxSource()
        {
            // Each key describes one assembly; its value in ClassInfos is the list of classes that
            // the class combo and GetButtonItems draw from.
            cmbDllName.ItemsSource = SystemMenuManager.ClassInfos.Keys;
        }

        /// <summary>
        /// 载入数据
        /// </summary>
        private void LoadData()
        {
            cmbPermissionType.ItemsSource = PermissionTypeItem.PermissionTypes;
            List<JsPermission> lstPermissions = null;
            SendError sendError = PermissionManager.Instance.GetAllPermissions(ref lstPermissions);
            if (sendError != null)
            {
                MsgBox.Error(sendError);
                return;
            }
            // The editor shows every entry, its own command included.
            obsPermissions = ObjPermission.OrganizationPermissionTree(lstPermissions, true);
            tvPermissions.ItemsSource = obsPermissions;
        }

        /// <summary>
        /// 添加权限
        /// </summary>
        private void AddPermission()
        {

            // The new entry goes one level below the selected node; with no selection it becomes a
            // top-level module.
            var selectedPermission = tvPermissions.SelectedItem as ObjPermission;


            // Buttons and context-menu entries (types 3 and 4) take no children here.
            if (selectedPermission != null && (selectedPermission.Permission.type == 3 || selectedPermission.Permission.type == 4))
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2339"));
                return;
            }

            JsPermission jsPermission = null;
            if (selectedPermission == null)
            {
                jsPermission = new JsPermission()
                {
                    type = 0,
                    pid = 0
                };
            }
            else {
                // Child type is the parent type plus one, so with a type 2 menu with permissionId
                // 15 selected, the form opens with type 3 and pid 15; permissionId stays 0, which
                // is what marks a new entry when saving.
                jsPermission = new JsPermission()
                {
                    type = selectedPermission.Permission.type + 1,
                    pid = selectedPermission.Permission.permissionId
                };
            }
            ShowPermissionDetail(jsPermission);
        }

        /// <summary>
        /// 删除权限
        /// </summary>
        private void DeletePermission()
        {
            ObjPermission selectedPermission = tvPermissions.SelectedItem as ObjPermission;
            if (selectedPermission == null)
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2340"));
                return;
            }
            if (MsgBox.Question(IsFitLanguageService.GetString("LNG_CustomKey2341")) == MessageBoxResult.Yes)
            {
                try
                {
                    // The server delete comes first; the node leaves the tree only when no error
                    // is returned.
                    var err = PermissionManager.Instance.DeletePermission(selectedPermission.Permission);
                    if (err == null)
                    {
                        SystemMenuManager.DeleteSystemMenuConfig(selectedPermission.Permission);
                        DeleteLocalPermission(selectedPermission);
                        // After the delete, selection moves to the removed node's parent, which is
                        // also expanded.
                        SetPermissionFocus(selectedPermission.Pid);
                    }
                    else
                    {
                        MsgBox.Error(err);
                    }
                }
                catch (Exception ex)
                {
                    MsgBox.Error(IsFitLanguageService.GetString("LNG_CustomKey2342"), ex);
                }
            }
        }

        /// <summary>
        /// 刷新权限数据
        /// </summary>
        private void RefreshPermission()
        {
            // The type list and the whole tree are loaded again.
            LoadData();
        }


        /// <summary>
        /// 删除本地权限对象
        /// </summary>
        /// <param name="objPermission"></param>
        private void DeleteLocalPermission(ObjPermission objPermission)
        {
            DeleteLocalPermission(obsPermissions, objPermission);
        }

        private void DeleteLocalPermission(ObservableCollection<ObjPermission> obsPermissions, ObjPermission objPermission)
        {
            // Depth-first search by id through the given level and then into each node's children.
            foreach (var item in obsPermissions)
            {
                if (item.PermisionId == objPermission.PermisionId)
                {
                    obsPermissions.Remove(item);
                    // Leaving the loop right after Remove is required, because changing an
                    // ObservableCollection while it is being enumerated makes the next step of the
                    // foreach throw.
                    break;
                }
                else if (item.Children.Count > 0)
                {
                    DeleteLocalPermission(item.Children, objPermission);

                }
            }
        }

        /// <summary>
        /// 设置权限焦点
        /// </summary>
        /// <param name="permissionId"></param>
        private void SetPermissionFocus(int permissionId)
        {
            ObjPermission objPermission = ObjPermission.GetPermissionById(obsPermissions, permissionId);
            if (objPermission != null)
            {
                // Both properties are bound TwoWay to the TreeViewItem, so setting them selects
                // and expands the node on screen.
                objPermission.IsSelected = true;
                objPermission.IsExpanded = true;
            }
        }

        /// <summary>
        /// 保存权限
        /// </summary>
        private void Save()
        {
            // Validation runs before the confirmation prompt, so an invalid form never reaches the
            // server.
            if (CheckPermission())
            {
                SavePermission();
            }
        }

        /// <summary>
        /// 保存权限
        /// </summary>
        private void SavePermission()
        {
            if (MsgBox.Question(IsFitLanguageService.GetString("LNG_CustomKey2343")) == MessageBoxResult.Yes)
            {
                JsPermission jsPermissionData = grdPermissionDetail.DataContext as JsPermission;
                var selectedPermission = tvPermissions.SelectedItem as ObjPermission;
                SendError sendError = null;
                bool isAdd = false;

                // A permissionId of 0 means the form was opened by AddPermission and not yet
                // saved; any other value edits an existing entry.
                if (jsPermissionData.permissionId == 0)
                {
                    isAdd = true;
                    sendError = PermissionManager.Instance.AddPermission(jsPermissionData);
                }
                else
                {
                    sendError = PermissionManager.Instance.EditPermission(jsPermissionData);
                }

                if (sendError == null)
                {
                    try
                    {

                        // The menu configuration is stored before the tree is updated, so an
                        // exception here skips the local update and shows the error instead.
                        SaveSystemMenuInfo(jsPermissionData);

                        if (isAdd)
                        {
                            // A new node is added under the node that was selected when Save was
                            // pressed, which is the parent AddPermission used for pid; with nothing
                            // selected it joins the top level.
                            ObjPermission objPermission = new ObjPermission(jsPermissionData);
                            objPermission.IsSelected = true;
                            if (selectedPermission != null) selectedPermission.IsExpanded = true;
                            (selectedPermission == null ? obsPermissions : selectedPermission.Children).Add(objPermission);
                        }
                        else
                        {
                            // Name is set on the node as well as on its Permission, since the tree
                            // template shows the node's Name.
                            selectedPermission.Name = jsPermissionData.name;
                            ISFIT.Common.CommonFunction.CopyPropertyValue(jsPermissionData, selectedPermission.Permission);
                        }
                    }
                    catch (Exception ex)
                    {
                        MsgBox.Error(IsFitLanguageService.GetString("LNG_CustomKey2344"), ex);
                    }


                }
                else
                {
                    MsgBox.Error(sendError);
                }
            }
        }

        private void SaveSystemMenuInfo(JsPermission jsPermission)
        {
            // The parent is found by the entry's pid; when no node has that id (for example a
            // top-level module with pid 0), no menu configuration is stored.
            ObjPermission objPermission = ObjPermission.GetPermissionById(obsPermissions, jsPermission.pid);
            if (objPermission != null)
            {
                SystemMenuManager.SaveSystemMenuConfig(jsPermission, objPermission.Permission);
            }
        }


        /// <param name="jsPermission"></param>
        private void ShowPermissionDetail(JsPermission jsPermission)
        {
            // DataContext is cleared first so that replacing the combo box lists below cannot push
            // a cleared selection back through the TwoWay bindings into the object shown before.
            grdPermissionDetail.DataContext = null;
            cmbPermissionType.IsEnabled = false;
            // Assembly and class fields are shown only for menus (type 2); every other known type
            // hides them.
            if (jsPermission.type == 0 ||
                jsPermission.type == 1 ||
                jsPermission.type == 3 ||
                jsPermission.type == 4
                )
            {
                cmbClassName.Visibility = Visibility.Collapsed;
                cmbDllName.Visibility = Visibility.Collapsed;

                tbkDLLName.Visibility = Visibility.Collapsed;
                tbkClassName.Visibility = Visibility.Collapsed;
            }
            else if (jsPermission.type == 2)
            {
                cmbClassName.Visibility = Visibility.Visible;
                cmbDllName.Visibility = Visibility.Visible;

                tbkDLLName.Visibility = Visibility.Visible;
                tbkClassName.Visibility = Visibility.Visible;
            }

            // Code choices depend on the level: module items for types 0 and 1, menu items for
            // type 2, and the parent menu's UI names for type 3; for type 4 the list is left as it
            // was.
            if (jsPermission.type == 0 || jsPermission.type == 1)
            {
                cmbPermissionCode.ItemsSource = SystemMenuManager.ModuleItems;
            }
            else if (jsPermission.type == 2)
            {
                cmbPermissionCode.ItemsSource = SystemMenuManager.MenuItems;
            }
            else if (jsPermission.type == 3)
            {
                cmbPermissionCode.ItemsSource = GetButtonItems(jsPermission.pid);
            }
            grdPermissionDetail.DataContext = jsPermission;

            // The parent path is built after binding, from the tree, so it reflects the parent's
            // saved name.
            tbkParentName.Text = GetParentName(jsPermission.pid);

        }

        /// <summary>
        /// 获取按钮
        /// </summary>
        /// <param name="pId"></param>
        /// <returns></returns>
        private List<MenuItemInfo> GetButtonItems(int pId)
        {

            // Returns an empty list unless the parent node exists, its dllName matches a key's
            // AssemblyName and its className matches a class in that key's list.
            List<MenuItemInfo> buttonItems = new List<MenuItemInfo>();


            ObjPermission objPermission = ObjPermission.GetPermissionById(obsPermissions, pId);
            if (objPermission != null)
            {
                var controlInfo = SystemMenuManager.ClassInfos.Keys.FirstOrDefault(item => item.AssemblyName == objPermission.Permission.dllName);
                if (controlInfo != null)
                {
                    var viewModelInfo = SystemMenuManager.ClassInfos[controlInfo];
                    var viewModel = viewModelInfo.FirstOrDefault(item => item.ClassName == objPermission.Permission.className);
                    if (viewModel != null)
                    {
                        foreach (var item in viewModel.UINames)
                        {
                            // Each UI name serves as both the stored code (Id) and the shown text
                            // (Lable).
                            buttonItems.Add(new MenuItemInfo() { Id = item, Lable = item });
                        }
                    }
                }

            }

            return buttonItems;
        }


        /// <summary>
        /// 获取父节点的名称
        /// </summary>
        /// <param name="pId"></param>
        /// <returns></returns>
        private string GetParentName(int pId)
        {
            // Walks up from the given parent by pid and puts each ancestor's name in front,
            // stopping when no node has the next pid. For a module "Sales" (id 1, pid 0) holding
            // menu "Orders" (id 5, pid 1), pid 5 gives "Sales->Orders".
            string parentName = string.Empty;
            if (pId > 0)
            {
                ObjPermission parentPermission = ObjPermission.GetPermissionById(obsPermissions, pId);
                while (parentPermission != null)
                {
                    if (String.IsNullOrEmpty(parentName))
                    {
                        parentName = parentPermission.Permission.name;
                    }
                    else
                    {
                        parentName = parentPermission.Permission.name + "->" + parentName;
                    }
                    parentPermission = ObjPermission.GetPermissionById(obsPermissions, parentPermission.Pid);
                }
            }
            return parentName;
        }




        /// <summary>
        /// 检查权限数据
        /// </summary>
        /// <returns></returns>
        private bool CheckPermission()
        {
            // With no JsPermission bound to the form, nothing is checked and true is returned.
            JsPermission jsPermission = grdPermissionDetail.DataContext as JsPermission;
            if (jsPermission != null)
            {
                if (String.IsNullOrEmpty(jsPermission.name.Trim()))
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2345"));
                    txtPermissionName.Focus();
                    return false;
                }
                else if (jsPermission.name.Trim() == permissionInputTipName)
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2346"));
                    txtPermissionName.Focus();
                    return false;
                }

                if (String.IsNullOrEmpty(jsPermission.code.Trim()))
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2347"));
                    cmbPermissionCode.Focus();
                    return false;
                }

                // Only menus need an assembly and a class; both missing cases move focus to the
                // assembly combo.
                if (jsPermission.type == 2)
                {
                    if (String.IsNullOrEmpty(jsPermission.dllName.Trim()))
                    {
                        UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2348"));
                        cmbDllName.Focus();
                        return false;
                    }
                    if (String.IsNullOrEmpty(jsPermission.className.Trim()))
                    {
                        UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2349"));
                        cmbDllName.Focus();
                        return false;
                    }
                }

                // The duplicate-name check runs last, after the required fields are present.
                if (IsPermissionNameRepeat(jsPermission))
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2350"));
                    txtPermissionName.Focus();
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// 判断权限名称是否重复
        /// </summary>
        /// <returns></returns>
        private bool IsPermissionNameRepeat(JsPermission jsPermission)
        {
            // Names must be unique among siblings. A new entry's siblings are the children of the
            // selected node, its future parent, or the top-level entries when nothing is selected;
            // an edited entry's siblings are the children of the selected node's parent, and the
            // entry's own id is skipped so it does not count against itself.
            var selectedPermission = tvPermissions.SelectedItem as ObjPermission;
            if (jsPermission.permissionId == 0)
            {
                var permissionList = (selectedPermission == null ? obsPermissions : selectedPermission.Children).ToList();
                foreach (var item in permissionList)
                {
                    // Names are compared with Equals, an ordinal, case-sensitive match.
                    if (item.Permission.permissionId != jsPermission.permissionId && item.Permission.name.Equals(jsPermission.name))
                    {
                        return true;
                    }
                }
            }
            else
            {
                var parentNode = ObjPermission.GetPermissionById(obsPermissions, selectedPermission.Pid);
                if (parentNode != null)
                {
                    var permissionList = parentNode.Children.ToList();
                    foreach (var item in permissionList)
                    {
                        if (item.Permission.permissionId != jsPermission.permissionId && item.Permission.name.Equals(jsPermission.name))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// 获取当前选择的权限对象
        /// </summary>
        /// <returns></returns>
        private ObjPermission GetCurrentPermission()
        {
            return tvPermissions.SelectedItem as ObjPermission;
        }

        private void tvPermissions_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
 
            // Only a type 2 menu node can start a drag, and a drag already in progress is not
            // replaced.
            if (moveOriginalPermission == null && e.LeftButton == MouseButtonState.Pressed)
            {
                ObjPermission objPermission = GetTreeItemPermission(e.OriginalSource);
                if (objPermission != null && objPermission.Permission.type == 2)
                {
                    moveOriginalPermission = objPermission;
                }
            }
        }

        private void tvPermissions_PreviewMouseMove(object sender, MouseEventArgs e)
        {
     
            if (e.LeftButton == MouseButtonState.Pressed && moveOriginalPermission != null)
            {
                ObjPermission objPermission = GetTreeItemPermission(e.OriginalSource);
                if (objPermission != null)
                {
                    // The SizeAll cursor shows a valid drop target (a type 1 node); any other node
                    // shows the wait cursor.
                    if (objPermission.Permission.type == 1)
                    {
                        this.Cursor = Cursors.SizeAll;
                    }
                    else
                    {
                        this.Cursor = Cursors.Wait;
                    }
                }
                
                // Marking the move handled while dragging keeps the TreeView from acting on the
                // mouse itself, so the selection stays put during the drag.
                e.Handled = true;
            }
            else if (moveOriginalPermission != null)
            {
                // The button was released outside the tree, so the drag ends here.
                this.Cursor = null;
                moveOriginalPermission = null;
            }
        }

        private void tvPermissions_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // The cursor and the drag source are reset on every mouse up during a drag, whether or
            // not the drop landed on a type 1 node.
            if (moveOriginalPermission != null)
            {
                ObjPermission objPermission = GetTreeItemPermission(e.OriginalSource);
                if (objPermission != null && objPermission.Permission.type == 1)
                {
                    CopyMenuToModule(moveOriginalPermission, objPermission);
                }
                this.Cursor = null;
                moveOriginalPermission = null;
            }
        }

 

        /// <summary>
        /// 获取树对象
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private ObjPermission GetTreeItemPermission(object source)
        {
            // Maps the clicked visual element to the node bound to its nearest TreeViewItem
            // ancestor; a click outside any item gives null.
            if (VisualDependency.IsDependencyHasParent<TreeViewItem>(source as DependencyObject))
            {
                var parentElement = VisualDependency.FindVisualParent<TreeViewItem>(source as DependencyObject);
                return parentElement.DataContext as ObjPermission;
            }
            return null;
        }


        /// <summary>
        /// 将菜单复制到模块下
        /// </summary>
        /// <param name="moveOriginalPermission"></param>
        /// <param name="copyToPermission"></param>
        private void CopyMenuToModule(ObjPermission moveOriginalPermission, ObjPermission copyToPermission)
        {
            // The node is moved in the tree before the server is told: it joins the new parent's
            // children and is selected, then leaves the old parent's children; if the server
            // rejects the edit, it goes back.
            if (moveOriginalPermission.PermisionId != copyToPermission.PermisionId)
            {
                // The old parent id is saved first because Pid is overwritten just below and is
                // needed to find the node to remove from.
                int originalPermisionPid = moveOriginalPermission.Pid;

                moveOriginalPermission.Pid = copyToPermission.PermisionId;
                copyToPermission.Children.Add(moveOriginalPermission);
                copyToPermission.IsExpanded = true;
                moveOriginalPermission.IsSelected = true;

                var originalParentPermision = ObjPermission.GetPermissionById(obsPermissions, originalPermisionPid);
                if (originalParentPermision!=null)
                {
                  originalParentPermision.Children.Remove(moveOriginalPermission);
                  // The node's Pid and its Permission.pid are kept equal so that the edit sent to
                  // the server and the later menu configuration use the new parent.
                  moveOriginalPermission.Permission.pid = moveOriginalPermission.Pid;
                  var err = PermissionManager.Instance.EditPermission(moveOriginalPermission.Permission);
                  if (err == null)
                  {
                      // On success, the menu configuration is stored against the new parent via
                      // its pid.
                      SaveSystemMenuInfo(moveOriginalPermission.Permission);
                  }
                  else
                  {
                      // The server kept the old parent, so the node goes back under it.
                      moveOriginalPermission.Pid = moveOriginalPermission.Permission.pid = originalPermisionPid;
                      copyToPermission.Children.Remove(moveOriginalPermission);
                      originalParentPermision.Children.Add(moveOriginalPermission);
                      MsgBox.Error(IsFitLanguageService.GetString("LNG_CustomKey2351")+err.ErrMessage);
                  }
                }

               

            }
        }
 
 
    }
}
