/*
 * Tests for the permission and monitored-object tree nodes. ObjPermissionTests builds one fixed
 * permission list, turns it into a tree with OrganizationPermissionTree and flattens the tree
 * depth-first into ids, so that the tree's shape under each login can be compared as one sequence.
 * ObjRelateMonitoredTests wrap a small ObjMonitored tree and depend on the static IsAdminGroup and
 * RelateObjs, so each test sets both before building any node.
 */
using System.Collections.Generic;
using System.Linq;
using IsFitBusiness.ObjM.Model;
using IsFitBusiness.User.jsObj;
using IsFitBusiness.User.Mananger;
using JalneLix.Model;
using Xunit;

namespace JalneLix.Tests
{
    public class ObjPermissionTests
    {
        /// <summary>
        /// Parent links: entry 1 is the root, 2 sits under 1, entries 3, 5, 6 and 7 sit under 2, 4
        /// under 3 and 8 under 5. Menu entries name a command class and buttons carry a code. Each
        /// call makes new objects, so no test sees another's changes.
        /// </summary>
        private static List<JsPermission> Permissions()
        {
            return new List<JsPermission>
            {
                new JsPermission { permissionId = 1, pid = 0, type = 0, name = "Platform" },
                new JsPermission { permissionId = 2, pid = 1, type = 1, name = "System" },
                new JsPermission { permissionId = 3, pid = 2, type = 2, name = "Users", className = typeof(UsersMenuCommand).FullName },
                new JsPermission { permissionId = 4, pid = 3, type = 3, name = "Add", code = "btnAdd" },
                new JsPermission { permissionId = 5, pid = 2, type = 2, name = "Companies", className = typeof(CompanyViewMenuCommand).FullName },
                new JsPermission { permissionId = 6, pid = 2, type = 2, name = "Groups", className = typeof(UserGroupsMenuCommand).FullName },
                new JsPermission { permissionId = 7, pid = 2, type = 2, name = "Permissions", className = typeof(PermissionsMenuCommand).FullName },
                new JsPermission { permissionId = 8, pid = 5, type = 3, name = "Delete", code = "btnDelete" },
            };
        }

        private static List<int> Ids(IEnumerable<ObjPermission> nodes)
        {
            // Pre-order flattening puts each node's id before its children's ids. For the full
            // tree 1→2→{3→4, 5→8, 6, 7} this gives 1, 2, 3, 4, 5, 8, 6, 7.
            return nodes.SelectMany(node => new[] { node.PermisionId }.Concat(Ids(node.Children))).ToList();
        }

        /// <summary>
        /// Sets the group type of the logged-in user in the UserInfoManager singleton, which the
        /// tree building is expected to read.
        /// </summary>
        private static void Login(int groupType)
        {
            UserInfoManager.Instance.LoginUserDetail = new JsUserInfomation { userName = "u", groupType = groupType };
        }

        [Fact]
        public void TreeHidesCommandsByRoleUnlessOnlyDataIsShown()
        {
            Login(3);
            // With false the logged-in role filters the tree, and the first root is expected to
            // come back both selected and expanded.
            var tree = ObjPermission.OrganizationPermissionTree(Permissions(), false);
            // A normal user: no company, group or permissions command, and no children under users.
            Assert.Equal(new[] { 1, 2, 3 }, Ids(tree));
            Assert.True(tree[0].IsSelected);
            Assert.True(tree[0].IsExpanded);

            Login(1);
            // A super administrator sees every command but the permissions editor's own.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 8, 6 }, Ids(ObjPermission.OrganizationPermissionTree(Permissions(), false)));

            // With true the role no longer filters anything: every entry comes back, 7 included,
            // in list order under each parent.
            Login(3);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 8, 6, 7 }, Ids(ObjPermission.OrganizationPermissionTree(Permissions(), true)));
            // A null list gives an empty tree instead of throwing.
            Assert.Empty(ObjPermission.OrganizationPermissionTree(null, true));
        }

        [Fact]
        public void TreeHelpersFindExpandAndCheckEveryLevel()
        {
            // Built with true, so all eight entries are present whichever group type an earlier
            // test left logged in.
            var tree = ObjPermission.OrganizationPermissionTree(Permissions(), true);
            // The lookup searches every level: entry 8 sits four levels down, under 5.
            var delete = ObjPermission.GetPermissionById(tree, 8);
            Assert.Equal("Delete", delete.Name);
            Assert.Equal(5, delete.Pid);
            Assert.Null(ObjPermission.GetPermissionById(tree, 99));

            // Expanding reaches the deepest leaf, and collapsing then reaches both the root and
            // that leaf.
            ObjPermission.ExpandOrCollapseAllNode(tree, true);
            Assert.True(delete.IsExpanded);
            ObjPermission.ExpandOrCollapseAllNode(tree, false);
            Assert.False(tree[0].IsExpanded);
            Assert.False(delete.IsExpanded);

            ObjPermission.CheckNode(tree, true);
            Assert.True(delete.IsChecked);
            Assert.True(tree[0].IsChecked);
            ObjPermission.CheckNode(tree, false);
            Assert.False(delete.IsChecked);
        }

        [Fact]
        public void NodeKeepsACopyOfItsPermission()
        {
            var permission = new JsPermission { permissionId = 9, pid = 2, name = "Menu" };
            var node = new ObjPermission(permission);
            // The node keeps its own copy, so renaming the source object afterwards leaves the
            // node's name as "Menu".
            permission.name = "Changed";
            Assert.Equal("Menu", node.Permission.name);
        }

        [Fact]
        public void PermissionTypesAreNumberedByTheirIndex()
        {
            var types = PermissionTypeItem.PermissionTypes;
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, types.Select(item => item.Type));
            // Clearing the returned list does not shrink the next read, so callers may change the
            // list they get.
            types.Clear();
            Assert.Equal(5, PermissionTypeItem.PermissionTypes.Count);
        }
    }

    public class ObjRelateMonitoredTests
    {
        private static ObjMonitored Tree()
        {
            // Area (1) holds Station (2), which holds Camera (3), and Area also holds Door (4).
            // Each ParentId matches where the child is added.
            var root = new ObjMonitored { Id = "1", Name = "Area" };
            var station = new ObjMonitored { Id = "2", Name = "Station", ParentId = "1" };
            station.Children.Add(new ObjMonitored { Id = "3", Name = "Camera", ParentId = "2" });
            root.Children.Add(station);
            root.Children.Add(new ObjMonitored { Id = "4", Name = "Door", ParentId = "1" });
            return root;
        }

        [Fact]
        public void ChildrenAreBuiltOnFirstReadAndCheckedFromTheSavedRelations()
        {
            ObjRelateMonitored.IsAdminGroup = false;
            // For a non-admin group, a node is expected to start checked when RelateObjs lists its
            // id. Door (4) is listed and Station is not.
            ObjRelateMonitored.RelateObjs = new List<JsRelateObj> { new JsRelateObj { objId = 4, userGroupId = 7 } };
            var root = new ObjRelateMonitored(Tree(), null);
            // Reading NodeChildren builds the wrapped children. Their string ids "2" and "4" are
            // compared with the integer objId.
            var children = root.NodeChildren.Cast<ObjRelateMonitored>().ToList();
            Assert.Equal(new[] { "2", "4" }, children.Select(child => child.ObjId));
            Assert.False(children[0].IsChecked);
            Assert.True(children[1].IsChecked);
            // Each child links back to the node that wraps it and takes PId from the ParentId of
            // its ObjMonitored.
            Assert.Same(root, children[0].Parent);
            Assert.Equal("1", children[0].PId);

            // The camera node is built only when the lookup reaches it, after the switch to the
            // admin group. It comes out checked although RelateObjs does not list 3, so the check
            // is decided when the node is built.
            ObjRelateMonitored.IsAdminGroup = true;
            var camera = ObjRelateMonitored.GetMonitoredById(new List<ObjRelateMonitored> { root }, "3");
            Assert.True(camera.IsChecked);
            Assert.Null(ObjRelateMonitored.GetMonitoredById(new List<ObjRelateMonitored> { root }, "9"));
        }

        [Fact]
        public void CheckAndExpandReachNodesNotBuiltYet()
        {
            ObjRelateMonitored.IsAdminGroup = false;
            // With an empty relation list and a non-admin group, no node starts checked.
            ObjRelateMonitored.RelateObjs = new List<JsRelateObj>();
            var roots = new List<ObjRelateMonitored> { new ObjRelateMonitored(Tree(), null) };
            // Check and expand are applied before any child has been read. The camera found
            // afterwards is still checked and expanded.
            ObjRelateMonitored.CheckNode(roots, true);
            ObjRelateMonitored.ExpandOrCollapseAllNode(roots, true);
            var camera = ObjRelateMonitored.GetMonitoredById(roots, "3");
            Assert.True(camera.IsChecked);
            Assert.True(camera.IsExpanded);
            // The camera, two levels below the root, is expected to report ObjType 2.
            Assert.Equal(2, camera.ObjType);
        }
    }
}
