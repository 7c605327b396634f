/*
 * Models permissions as nodes of a checkable tree. OrganizationPermissionTree turns a flat list of
 * permission records, each linked to its parent by pid, into nested nodes, and hides some menu
 * command entries unless the user is a super administrator or only data is being shown. Static
 * helpers then work over the built tree: they find a node by id, and expand, collapse, check or
 * uncheck every node. Setters of the bound flags raise PropertyChanged so that a bound tree view
 * updates.
 */
using IsFitBusiness.User.jsObj;
using IsFitBusiness.User.Mananger;
using IsFitDomain.Interface;
using IsFitCommon.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;

namespace JalneLix.Model
{
    public class ObjPermission : IComboBoxTreeModel, INotifyPropertyChanged
    {

        /// <summary>
        /// This is the parent's permission id, and 0 marks a root node.
        /// </summary>
        public int Pid { get; set; }


        /// <summary>
        /// GetPermissionById matches on this value, and tree building uses it as the pid to look
        /// for among the children.
        /// </summary>
        public int PermisionId { get; set; }


        private bool isChecked = false;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }


        private string name = string.Empty;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        #region mamber

        public JsPermission Permission { set; get; }

        private ObservableCollection<ObjPermission> children = new ObservableCollection<ObjPermission>();

        public ObservableCollection<ObjPermission> Children
        {
            get { return children; }
            set { children = value; }
        }
        #endregion

        /// <summary>
        /// Starts with a record of type 0 and pid 0; Pid, PermisionId and Name keep their defaults.
        /// </summary>
        public ObjPermission()
        {
            Permission = new JsPermission() { type = 0, pid = 0 };
        }

        /// <summary>
        /// Stores the result of SerializableObject.Clone rather than the passed record, then copies
        /// its id, parent id and name into the node's own properties.
        /// </summary>
        public ObjPermission(JsPermission permission)
        {
            this.Permission = SerializableObject.Clone<JsPermission>(permission);
            this.PermisionId = this.Permission.permissionId;
            this.Pid = this.Permission.pid;
            this.Name = this.Permission.name;
        }

        #region INotifyPropertyChanged 成员

        private bool isExpanded = false;
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        private bool isSelected = false;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region 获取root node
        /// <summary>
        /// Builds from the records whose pid is 0. If any root exists, the first root is marked
        /// selected and, when it has no children, set to collapsed. A null or empty list gives an
        /// empty collection.
        /// </summary>
        public static ObservableCollection<ObjPermission> OrganizationPermissionTree(List<JsPermission> lstPermissions,  bool isOnlyShowData)
        {
            ObservableCollection<ObjPermission> obsPermission = new ObservableCollection<ObjPermission>();
            OrganizationPermissionTree(0, obsPermission, lstPermissions, isOnlyShowData);

            if (obsPermission.Count > 0)
            {
                obsPermission[0].IsSelected = true;
                if (obsPermission[0].Children.Count == 0)
                {
                    obsPermission[0].IsExpanded = false;
                }
            }
            return obsPermission;
        }

        /// <summary>
        /// Adds each record whose pid equals pId, then recurses into its id. A record is kept when
        /// its className is blank, when only data is shown, or when it is not the permissions
        /// command and is either seen by a super administrator or is neither the company nor the
        /// user group command. Example: the company command for a normal user is skipped along with
        /// its whole subtree. The permissions command is skipped even for a super administrator.
        /// </summary>
        private static void OrganizationPermissionTree(int pId, ObservableCollection<ObjPermission> permissionTrees, List<JsPermission> lstPermission,  bool isOnlyShowData)
        {
            if (lstPermission != null)
            {
                var itemsPerms = lstPermission.Where(item => item.pid == pId).ToList();
                if (itemsPerms.Count > 0)
                {
                    foreach (var itemPerm in itemsPerms)
                    {
                        if (string.IsNullOrWhiteSpace(itemPerm.className) || isOnlyShowData || ((UserInfoManager.Instance.IsSuperAdmin || (!itemPerm.className.Equals(typeof(CompanyViewMenuCommand).FullName, StringComparison.OrdinalIgnoreCase) && !itemPerm.className.Equals(typeof(UserGroupsMenuCommand).FullName, StringComparison.OrdinalIgnoreCase))) && !itemPerm.className.Equals(typeof(PermissionsMenuCommand).FullName, StringComparison.OrdinalIgnoreCase)))//超级管理员 不是公司管理员和用户组管理员
                        {
                            var objPermission = new ObjPermission(itemPerm);
                            permissionTrees.Add(objPermission);
                            // Type 0 nodes start expanded.
                            if (itemPerm.type == 0)
                            {
                                objPermission.IsExpanded = true;
                            }
                            // Only positive ids are searched for children; a zero id would match
                            // the root records again and recurse without end.
                            if (itemPerm.permissionId > 0)
                            {
                                // The users command entry itself is shown, but its children are
                                // added only for a super administrator, in data-only mode, or when
                                // className is blank.
                                if (string.IsNullOrWhiteSpace(itemPerm.className) || isOnlyShowData || UserInfoManager.Instance.IsSuperAdmin || !itemPerm.className.Equals(typeof(UsersMenuCommand).FullName, StringComparison.OrdinalIgnoreCase))
                                {
                                    OrganizationPermissionTree(itemPerm.permissionId, objPermission.Children, lstPermission, isOnlyShowData);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 根据权限ID查找对象
        /// <summary>
        /// Searches depth first, so a parent is tested before its descendants and the first match
        /// in list order wins; returns null when nothing matches.
        /// </summary>
        public static ObjPermission GetPermissionById(IList<ObjPermission> obsPermissions, int permissionId)
        {
            if (obsPermissions.Count > 0)
            {
                foreach (var item in obsPermissions)
                {
                    if (item.PermisionId == permissionId)
                    {
                        return item;
                    }
                    else
                    {
                        if (item.Children.Count > 0)
                        {
                            var itemSon = GetPermissionById(item.Children, permissionId);
                            if (itemSon != null)
                            {
                                return itemSon;
                            }
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        #region 展开收起所有节点

        /// <summary>
        /// Sets IsExpanded on every node in the list and on all of their descendants.
        /// </summary>
        public static void ExpandOrCollapseAllNode(IList<ObjPermission> lstItems, bool isExpand)
        {
            if (lstItems != null)
            {
                foreach (var item in lstItems)
                {
                    if (item != null)
                    {
                        item.IsExpanded = isExpand;
                    }

                    if (item.Children.Count > 0)
                    {
                        ExpandOrCollapseAllNode(item.Children, isExpand);
                    }
                }
            }
        }
        #endregion

        #region 全选，反选
        /// <summary>
        /// Sets the same IsChecked value on every node and descendant, and each set raises
        /// PropertyChanged.
        /// </summary>
        public static void CheckNode(IList<ObjPermission> lstItems, bool isCheck)
        {
            foreach (var item in lstItems)
            {
                item.IsChecked = isCheck;

                if (item.Children.Count > 0)
                {
                    CheckNode(item.Children, isCheck);
                }
            }
        }
        #endregion
    }
}
