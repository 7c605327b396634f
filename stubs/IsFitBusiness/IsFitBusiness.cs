/*
 * Stand-in for the IsFitBusiness library, holding only the members that the plug-in calls: the
 * user, group, company, permission and relation records, their managers, the login state, the
 * monitored-object tree and the business setting. The managers keep their records in the
 * in-memory tables of ISFIT_COMMON.SqliteOper and answer a null SendError on success. The tables
 * start as an installed server's would: the SuperAdmin group (id 1, groupType 1) and its
 * administrator (userId "1", name and password "admin"); the monitored-object tree starts with one
 * area holding two devices. Copies of a group's object relations per member are not kept, so the
 * calls that would refresh them do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml;
using IsFitBusiness.Cache;
using IsFitBusiness.ObjM.Extend;
using IsFitBusiness.ObjM.Model;
using IsFitBusiness.User.jsObj;
using IsFitCommon.Common;
using IsFitDomain.Common;
using ISFIT_COMMON;
using ISFIT_COMMON.JSONRPC;

namespace IsFitBusiness.User.jsObj
{
    [Serializable]
    public class JsUserInfomation
    {
        public string userId { get; set; } = "";
        public string userName { get; set; } = "";
        public string realName { get; set; } = "";
        public string phone { get; set; } = "";
        public string email { get; set; } = "";
        public string password { get; set; } = "";
        /// <summary>The day the password runs out, as "yyyy-MM-dd HH:mm:ss"; empty leaves it unchanged.</summary>
        public string passwordExpiry { get; set; } = "";
        public int groupId { get; set; }
        public string groupName { get; set; } = "";
        /// <summary>1 is the super administrators' group, 2 an administrators' group.</summary>
        public int groupType { get; set; }
        public int companyId { get; set; }
    }

    [Serializable]
    public class JsUserGroup
    {
        public int groupId { get; set; }
        public string groupName { get; set; } = "";
        public int groupType { get; set; }
    }

    [Serializable]
    public class JsPermission
    {
        public int permissionId { get; set; }
        public int pid { get; set; }
        /// <summary>0 platform, 1 module, 2 menu, 3 button, 4 the level below a button.</summary>
        public int type { get; set; }
        public string name { get; set; } = "";
        public string code { get; set; } = "";
        public string className { get; set; } = "";
        public string dllName { get; set; } = "";
    }

    /// <summary>Grants a permission to a group (relateType 1) or a user (relateType 2).</summary>
    [Serializable]
    public class JsRelatePermission
    {
        public int permissionId { get; set; }
        public int relateById { get; set; }
        public int relateType { get; set; }
    }

    /// <summary>Ties a monitored object to a group.</summary>
    [Serializable]
    public class JsRelateObj
    {
        public int objId { get; set; }
        public int userGroupId { get; set; }
        public int relateType { get; set; }
    }

    [Serializable]
    public class JsCompanyInfo
    {
        public int id { get; set; }
        public string companyName { get; set; } = "";
        public string contractPerson { get; set; } = "";
        public string phone { get; set; } = "";
    }

    /// <summary>A company query: a CompanyId above 0 keeps that company only; empty texts match all.</summary>
    public class JsCompanyCondition
    {
        public int CompanyId { get; set; }
        public string CompanyName { get; set; } = "";
        public string ContractPersoon { get; set; } = "";
        public string Phone { get; set; } = "";
        public int PageSize { get; set; }
        public int PageNo { get; set; }
    }
}

namespace IsFitBusiness.User.Mananger
{
    /// <summary>The login state of the running program.</summary>
    public class UserManager
    {
        public static UserManager Instance { get; } = new UserManager();

        public bool IsLoginSucc { get; set; }

        public string UserId { get; set; } = "";

        public string Pswd { get; set; } = "";
    }
}

namespace IsFitBusiness.User.Mananger
{
    internal static class Table
    {
        /// <summary>Fills the tables with the rows an installed server starts with; see the file head.</summary>
        static Table()
        {
            Of<JsUserGroup>().Add(new JsUserGroup { groupId = 1, groupName = "SuperAdmin", groupType = 1 });
            Of<JsUserInfomation>().Add(new JsUserInfomation
            {
                userId = "1", userName = "admin", realName = "Administrator", password = "admin",
                passwordExpiry = "2099-12-31 00:00:00", groupId = 1, groupName = "SuperAdmin", groupType = 1
            });
        }

        public static List<T> Of<T>()
        {
            return SqliteOper.Instance.Table<T>();
        }

        /// <summary>Puts a copy of the item in place of the stored row that matches; an error when none does.</summary>
        public static SendError Replace<T>(Predicate<T> match, T item, string what)
        {
            var rows = Of<T>();
            int index = rows.FindIndex(match);
            if (index < 0)
            {
                return new SendError(what + " not found");
            }
            rows[index] = SerializableObject.Clone(item);
            return null;
        }

        public static bool Contains(string text, string part)
        {
            return string.IsNullOrEmpty(part) || (text ?? "").IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }

    public class UserInfoManager
    {
        private static UserInfoManager instance;

        public static UserInfoManager Instance
        {
            get { return instance ?? (instance = new UserInfoManager()); }
        }

        /// <summary>Drops the instance; the next Instance starts with no selected user.</summary>
        public static void ResetInstance()
        {
            var login = instance == null ? null : instance.LoginUserDetail;
            instance = new UserInfoManager { LoginUserDetail = login };
        }

        /// <summary>The logged-in user; null before a login.</summary>
        public JsUserInfomation LoginUserDetail { get; set; }

        /// <summary>The user that the screens chose for editing.</summary>
        public JsUserInfomation CurrentUserInfo { get; set; }

        public bool IsAdmin
        {
            get { return LoginUserDetail != null && (LoginUserDetail.groupType == 1 || LoginUserDetail.groupType == 2); }
        }

        public bool IsSuperAdmin
        {
            get { return LoginUserDetail != null && LoginUserDetail.groupType == 1; }
        }

        /// <summary>The users of the group with this id; "-1" answers all users.</summary>
        public List<JsUserInfomation> QueryUsers(string groupId)
        {
            return Table.Of<JsUserInfomation>().Where(u => groupId == "-1" || u.groupId.ToString() == groupId).ToList();
        }

        /// <summary>
        /// The users whose name, real name and phone contain the query's texts, in the query's group
        /// (-1 for all groups) and company (0 for all companies).
        /// </summary>
        public ObservableCollection<JsUserInfomation> QueryUsers(JsUserInfomation query)
        {
            return new ObservableCollection<JsUserInfomation>(Table.Of<JsUserInfomation>().Where(u =>
                Table.Contains(u.userName, query.userName) && Table.Contains(u.realName, query.realName)
                && Table.Contains(u.phone, query.phone) && (query.groupId == -1 || query.groupId == 0 || u.groupId == query.groupId)
                && (query.companyId == 0 || u.companyId == query.companyId)));
        }

        /// <summary>Stores the user; an empty userId is given the next free number.</summary>
        public SendError AddUser(JsUserInfomation user)
        {
            var users = Table.Of<JsUserInfomation>();
            if (string.IsNullOrEmpty(user.userId))
            {
                int id;
                user.userId = (users.Select(u => int.TryParse(u.userId, out id) ? id : 0).DefaultIfEmpty(0).Max() + 1).ToString();
            }
            users.Add(SerializableObject.Clone(user));
            return null;
        }

        /// <summary>Replaces the stored user; an empty password or passwordExpiry keeps the stored one.</summary>
        public SendError EditUser(JsUserInfomation user)
        {
            var stored = Table.Of<JsUserInfomation>().FirstOrDefault(u => u.userId == user.userId);
            var edited = SerializableObject.Clone(user);
            if (stored != null)
            {
                edited.password = string.IsNullOrEmpty(user.password) ? stored.password : user.password;
                edited.passwordExpiry = string.IsNullOrEmpty(user.passwordExpiry) ? stored.passwordExpiry : user.passwordExpiry;
            }
            return Table.Replace<JsUserInfomation>(u => u.userId == user.userId, edited, "user");
        }

        public SendError DeleteUser(JsUserInfomation user)
        {
            return Table.Of<JsUserInfomation>().RemoveAll(u => u.userId == user.userId) > 0 ? null : new SendError("user not found");
        }

        /// <summary>Would copy the group's object relations to the new user; see the file head.</summary>
        public SendError AddUserSaveUserDevRela(string groupId, string userId)
        {
            return null;
        }

        /// <summary>True when another user already has this name, in any letter case.</summary>
        public bool IsUserNameExist(JsUserInfomation user)
        {
            return Table.Of<JsUserInfomation>().Any(u => u.userId != user.userId && string.Equals(u.userName, user.userName, StringComparison.OrdinalIgnoreCase));
        }

        public SendError UpdatePassword(string userName, string password)
        {
            var user = Table.Of<JsUserInfomation>().FirstOrDefault(u => u.userName == userName);
            if (user == null)
            {
                return new SendError("user not found");
            }
            user.password = password;
            return null;
        }

        /// <summary>Answers a PageQueryResult of JsCompanyInfo holding the asked page of the matches.</summary>
        public SendResult QueryCompanies(JsCompanyCondition condition)
        {
            var matches = Table.Of<JsCompanyInfo>().Where(c => (condition.CompanyId <= 0 || c.id == condition.CompanyId)
                && Table.Contains(c.companyName, condition.CompanyName) && Table.Contains(c.contractPerson, condition.ContractPersoon)
                && Table.Contains(c.phone, condition.Phone)).ToList();
            int pageSize = condition.PageSize > 0 ? condition.PageSize : Math.Max(matches.Count, 1);
            int pageNo = Math.Max(condition.PageNo, 1);
            var page = new PageQueryResult<JsCompanyInfo>
            {
                maxCount = matches.Count,
                data = matches.Skip((pageNo - 1) * pageSize).Take(pageSize).ToList()
            };
            return new SendResult { Result = page };
        }

        /// <summary>Stores the company; an id of 0 is given the next free number.</summary>
        public SendError AddCompany(JsCompanyInfo company)
        {
            var companies = Table.Of<JsCompanyInfo>();
            if (company.id == 0)
            {
                company.id = companies.Select(c => c.id).DefaultIfEmpty(0).Max() + 1;
            }
            companies.Add(SerializableObject.Clone(company));
            return null;
        }

        public SendError EditCompany(JsCompanyInfo company)
        {
            return Table.Replace<JsCompanyInfo>(c => c.id == company.id, company, "company");
        }

        public SendError DeleteCompany(int companyId)
        {
            return Table.Of<JsCompanyInfo>().RemoveAll(c => c.id == companyId) > 0 ? null : new SendError("company not found");
        }
    }

    public class UserGroupManager
    {
        private List<DataTreeItem> userGroups;

        public static UserGroupManager Instance { get; } = new UserGroupManager();

        /// <summary>The group that the screens chose for editing.</summary>
        public JsUserGroup CurrentUserGroup { get; set; }

        /// <summary>One item per stored group, built again after null is set.</summary>
        public List<DataTreeItem> UserGroups
        {
            get
            {
                return userGroups ?? (userGroups = Table.Of<JsUserGroup>()
                    .Select(g => new DataTreeItem { Id = g.groupId.ToString(), Name = g.groupName, ObjSource = g }).ToList());
            }
            set { userGroups = value; }
        }

        /// <summary>The stored groups whose name contains the text.</summary>
        public List<JsUserGroup> LoadGroups(string groupName)
        {
            return Table.Of<JsUserGroup>().Where(g => Table.Contains(g.groupName, groupName)).ToList();
        }

        public SendError GetGroupMember(JsUserGroup group, ref List<JsUserInfomation> users)
        {
            users = Table.Of<JsUserInfomation>().Where(u => u.groupId == group.groupId).ToList();
            return null;
        }

        /// <summary>Stores the group; a groupId of 0 is given the next free number.</summary>
        public SendError AddGroup(JsUserGroup group)
        {
            var groups = Table.Of<JsUserGroup>();
            if (group.groupId == 0)
            {
                group.groupId = groups.Select(g => g.groupId).DefaultIfEmpty(0).Max() + 1;
            }
            groups.Add(SerializableObject.Clone(group));
            return null;
        }

        public SendError EditGroup(JsUserGroup group)
        {
            return Table.Replace<JsUserGroup>(g => g.groupId == group.groupId, group, "group");
        }

        public SendError DeleteGroup(JsUserGroup group)
        {
            return Table.Of<JsUserGroup>().RemoveAll(g => g.groupId == group.groupId) > 0 ? null : new SendError("group not found");
        }

        public SendError GetGroupRelateObjs(int groupId, ref List<JsRelateObj> relateObjs)
        {
            relateObjs = Table.Of<JsRelateObj>().Where(r => r.userGroupId == groupId).ToList();
            return null;
        }

        /// <summary>Removes every stored relation of the groups named in the list.</summary>
        public SendError delRelateObjs(List<JsRelateObj> relateObjs)
        {
            var groupIds = new HashSet<int>(relateObjs.Select(r => r.userGroupId));
            Table.Of<JsRelateObj>().RemoveAll(r => groupIds.Contains(r.userGroupId));
            return null;
        }

        public SendError SaveRelateObjs(List<JsRelateObj> relateObjs)
        {
            Table.Of<JsRelateObj>().AddRange(relateObjs.Select(r => SerializableObject.Clone(r)));
            return null;
        }

        /// <summary>Would clear the members' copies of the relations; see the file head.</summary>
        public SendError delGroupUsersRelateObjs(List<JsRelateObj> relateObjs)
        {
            return null;
        }

        /// <summary>Would rebuild the members' copies of the relations; see the file head.</summary>
        public SendError SaveGroupUsesRelateObjs(string groupId)
        {
            return null;
        }

        /// <summary>Replaces the stored grants of each group or user named in the list with the list's grants.</summary>
        public SendError SaveRelatePermission(List<JsRelatePermission> relatePermissions)
        {
            var table = Table.Of<JsRelatePermission>();
            foreach (var owner in relatePermissions.Select(r => new { r.relateById, r.relateType }).Distinct().ToList())
            {
                table.RemoveAll(r => r.relateById == owner.relateById && r.relateType == owner.relateType);
            }
            // An entry with permissionId 0 only names an owner that keeps no grant.
            table.AddRange(relatePermissions.Where(r => r.permissionId > 0).Select(r => SerializableObject.Clone(r)));
            return null;
        }

        /// <summary>The grants stored for the group.</summary>
        public SendError GetGroupRelatePermissions(int groupId, ref List<JsRelatePermission> relatePermissions)
        {
            relatePermissions = Table.Of<JsRelatePermission>().Where(r => r.relateById == groupId && r.relateType == 1).Select(r => SerializableObject.Clone(r)).ToList();
            return null;
        }
    }

    public class PermissionManager
    {
        public static PermissionManager Instance { get; } = new PermissionManager();

        /// <summary>
        /// For a user who is not a super administrator, collapses each control, and each named
        /// element inside it, whose Name is the code of a button (type 3) under the menu of this
        /// class that the user's group is not granted; the rest are left as they are.
        /// </summary>
        public void PermissionControl(string className, params object[] controls)
        {
            if (UserInfoManager.Instance.IsSuperAdmin)
            {
                return;
            }
            var login = UserInfoManager.Instance.LoginUserDetail;
            int groupId = login == null ? 0 : login.groupId;
            var permissions = Table.Of<JsPermission>();
            var menuIds = new HashSet<int>(permissions.Where(p => p.type == 2 && p.className == className).Select(p => p.permissionId));
            var granted = new HashSet<int>(Table.Of<JsRelatePermission>().Where(r => r.relateType == 1 && r.relateById == groupId).Select(r => r.permissionId));
            var buttons = permissions.Where(p => p.type == 3 && menuIds.Contains(p.pid)).ToList();
            var denied = new HashSet<string>(buttons.Where(p => !granted.Contains(p.permissionId)).Select(p => p.code)
                .Except(buttons.Where(p => granted.Contains(p.permissionId)).Select(p => p.code)));
            foreach (var control in controls.OfType<DependencyObject>())
            {
                Collapse(control, denied);
            }
        }

        private static void Collapse(DependencyObject element, HashSet<string> denied)
        {
            var framework = element as FrameworkElement;
            if (framework != null && denied.Contains(framework.Name))
            {
                framework.Visibility = Visibility.Collapsed;
            }
            foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
            {
                Collapse(child, denied);
            }
        }

        /// <summary>Every stored permission.</summary>
        public SendError GetAllPermissions(ref List<JsPermission> permissions)
        {
            permissions = Table.Of<JsPermission>().Select(p => SerializableObject.Clone(p)).ToList();
            return null;
        }

        /// <summary>Stores the permission; a permissionId of 0 is given the next free number.</summary>
        public SendError AddPermission(JsPermission permission)
        {
            var permissions = Table.Of<JsPermission>();
            if (permission.permissionId == 0)
            {
                permission.permissionId = permissions.Select(p => p.permissionId).DefaultIfEmpty(0).Max() + 1;
            }
            permissions.Add(SerializableObject.Clone(permission));
            return null;
        }

        public SendError EditPermission(JsPermission permission)
        {
            return Table.Replace<JsPermission>(p => p.permissionId == permission.permissionId, permission, "permission");
        }

        public SendError DeletePermission(JsPermission permission)
        {
            return Table.Of<JsPermission>().RemoveAll(p => p.permissionId == permission.permissionId) > 0 ? null : new SendError("permission not found");
        }
    }
}

namespace IsFitBusiness.Cache
{
    /// <summary>An item of a tree combo box: a group carries its JsUserGroup as ObjSource.</summary>
    public class DataTreeItem
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public object ObjSource { get; set; }
    }
}

namespace IsFitBusiness.ManagerBase
{
    public class SqlManager
    {
        public static SqlManager Instance { get; } = new SqlManager();

        /// <summary>Named SQL texts; the stand-in ships none.</summary>
        public Dictionary<string, string> SQLdefineCache { get; } = new Dictionary<string, string>();
    }
}

namespace IsFitBusiness.Platform
{
    public class ObjTemplate
    {
        /// <summary>The kind of object, such as "CHANNEL".</summary>
        public string Catalog { get; set; } = "";

        public bool IsArea { get; set; }
    }
}

namespace IsFitBusiness.ObjM.Model
{
    /// <summary>A node of a tree that builds its children when they are first read.</summary>
    public abstract class VirtualTreeNodeBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual IEnumerable NodeChildren { get; set; }

        public bool HasChildren
        {
            get { return NodeChildren != null && NodeChildren.Cast<object>().Any(); }
        }

        public VirtualTreeNodeBase Parent { get; set; }

        /// <summary>The place of the node among its siblings.</summary>
        public int Sort { get; set; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ObjMonitored
    {
        public string Id { get; set; } = "";

        public string Name { get; set; } = "";

        public string ParentId { get; set; } = "";

        public List<ObjMonitored> Children { get; } = new List<ObjMonitored>();

        public Platform.ObjTemplate Template { get; set; } = new Platform.ObjTemplate();
    }

    public class ObjMonitoredVM
    {
        public ObjMonitored Model { get; set; }
    }
}

namespace IsFitBusiness.ObjM.Extend
{
    /// <summary>The preferred business module, by the full name of its class.</summary>
    public class TradeBusinnessConfig
    {
        public string PriorityBusinness { get; set; } = "";
    }
}

namespace IsFitBusiness.ObjM.Manager
{
    public class ObjTreeItem
    {
        public ObjMonitoredVM MonitoredVM { get; set; }
    }

    public class ObjCfgManager
    {
        public static ObjCfgManager Instance { get; } = new ObjCfgManager();

        /// <summary>The top level of the monitored-object tree: one area holding two devices.</summary>
        public List<ObjTreeItem> ObjTreeItems { get; } = new List<ObjTreeItem> { new ObjTreeItem { MonitoredVM = new ObjMonitoredVM { Model = Area() } } };

        private static ObjMonitored Area()
        {
            var area = new ObjMonitored { Id = "1", Name = "Area 1", Template = new Platform.ObjTemplate { Catalog = "AREA", IsArea = true } };
            foreach (var id in new[] { "2", "3" })
            {
                area.Children.Add(new ObjMonitored { Id = id, Name = "Device " + id, ParentId = area.Id, Template = new Platform.ObjTemplate { Catalog = "DEVICE" } });
            }
            return area;
        }

        /// <summary>The setting that XMLProcess.Save wrote to the user's settings file; null when there is none.</summary>
        public TradeBusinnessConfig GetTradeBusinnessConfig()
        {
            var document = new XmlDocument();
            try
            {
                document.Load(IsFitXmlPath.UserXmlFilePath);
            }
            catch (Exception)
            {
                return null;
            }
            var element = document.DocumentElement == null ? null : document.DocumentElement[typeof(TradeBusinnessConfig).Name];
            return element == null ? null : new TradeBusinnessConfig { PriorityBusinness = element.GetAttribute("PriorityBusinness") };
        }

        /// <summary>Would load the monitored objects again for the chosen business; the stand-in keeps its tree.</summary>
        public void GetWorthObjs()
        {
        }
    }
}

namespace IsFitBusiness.Log.LogOprObj
{
    /// <summary>Only makes this namespace, named by the plug-in's using lines, exist.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace IsFitBusiness.OprLogger
{
    /// <summary>Only makes this namespace, named by the plug-in's using lines, exist.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace IsFitBusiness.Alarm.CacheManager
{
    /// <summary>Only makes this namespace, named by the plug-in's using lines, exist.</summary>
    internal static class NamespaceMarker
    {
    }
}
