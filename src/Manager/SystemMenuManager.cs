/*
 * Reads and writes the platform's menu definitions in two add-in XML files found in the parent of
 * the application's base directory, and groups the permission-control types found by reflection by
 * their assembly name. The static constructor resolves both file paths, fails if either file is
 * missing, and then fills ModuleItems from the main-menu file and MenuItems from the module file
 * before any member can be used. SaveSystemMenuConfig and DeleteSystemMenuConfig route on the
 * permission type: type 1 edits a module entry in the main-menu file, and type 2 edits a menu item
 * together with its pad in the module file. Saves and deletes write only to the files and do not
 * reload ModuleItems or MenuItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using ICSharpCode.Core;
using IsFitCommon.Common;
using IsFitDomain.Interface;
using IsFitBusiness.User.jsObj;

namespace JalneLix.Manager
{
    public class SystemMenuManager
    {
        /// <summary>
        /// Both paths are filled once by the static constructor; the empty initial values are
        /// replaced before any method can run.
        /// </summary>
        private readonly static string mainMenuConfigFilePath = string.Empty;
        private readonly static string menuItemConfigFilePath = string.Empty;
        private readonly static string mainMenuConfigFileName = Path.Combine("AddIns", "ICSharpCode.SharpDevelop.addin");
        private readonly static string menuItemConfigFileName = Path.Combine("AddIns", "IsFitUI.addin");

        /// <summary>
        /// Value of the name attribute on the Path element that holds the top-level module menus;
        /// it is also the prefix of each module's own path.
        /// </summary>
        private const string systemXmlRootName = @"/SharpDevelop/Workbench/MainMenu";

        /// <summary>
        /// Built on first read of ClassInfos and never rebuilt, so types loaded after that first
        /// read are not included.
        /// </summary>
        private static Dictionary<IPermissionControlInfo, List<IPermissionControlInfo>> classInfos;
        public static Dictionary<IPermissionControlInfo, List<IPermissionControlInfo>> ClassInfos
        {
            get
            {
                if (classInfos == null)
                {
                    // Groups every reflected instance by AssemblyName. For example, instances A1
                    // and A2 from assembly X and B1 from Y give {A1: [A1, A2], B1: [B1]}.
                    classInfos = new Dictionary<IPermissionControlInfo, List<IPermissionControlInfo>>();
                    var infos = ReflexHelper.GetObjectByInterface(typeof(IPermissionControlInfo));
                    List<IPermissionControlInfo> pinfos = new List<IPermissionControlInfo>();
                    foreach (var info in infos)
                    {
                        pinfos.Add((IPermissionControlInfo)info);
                    }
                    foreach (var classInfo in pinfos)
                    {
                        // The first instance seen for an assembly becomes that assembly's key, and
                        // later instances from the same assembly are skipped here because they are
                        // already in the key's list.
                        if (classInfos.Keys.FirstOrDefault(item => item.AssemblyName.Equals(classInfo.AssemblyName)) == null)
                        {
                            // The list includes the key instance itself.
                            classInfos[classInfo] = pinfos.Where(item => item.AssemblyName.Equals(classInfo.AssemblyName)).ToList();
                        }
                    }
                }
                return classInfos;
            }
        }
        /// <summary>
        /// 全局系统菜单
        /// </summary>
        public static List<MenuItemInfo> ModuleItems
        {
            get;
            set;
        }

        /// <summary>
        /// 菜单项
        /// </summary>
        public static List<MenuItemInfo> MenuItems
        {
            get;
            set;
        }

        /// <summary>
        /// Any exception thrown here makes every later use of the class fail with a
        /// TypeInitializationException, so both files must exist before the first access.
        /// </summary>
        static SystemMenuManager()
        {
            string currentSysDiectory = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
            // BaseDirectory ends with a separator, so GetDirectoryName returns the directory
            // itself and the Substring moves up one level: "C:\App\bin\" becomes "C:\App", giving
            // "C:\App\AddIns\IsFitUI.addin"; "/app/bin/" becomes "/app" in the same way.
            currentSysDiectory = currentSysDiectory.Substring(0, currentSysDiectory.LastIndexOf(Path.DirectorySeparatorChar));
            mainMenuConfigFilePath = Path.Combine(currentSysDiectory, mainMenuConfigFileName);
            menuItemConfigFilePath = Path.Combine(currentSysDiectory, menuItemConfigFileName);
            if (!File.Exists(mainMenuConfigFilePath))
            {
                throw new Exception(string.Format("System config file:{0} is not exists,save system menu fail.", mainMenuConfigFilePath));
            }
            if (!File.Exists(menuItemConfigFilePath))
            {
                throw new Exception(string.Format("System config file:{0} is not exists,save system menu fail.", menuItemConfigFilePath));
            }
            // Module items are loaded before menu items, but neither list depends on the other.
            LoadModuleItems();
            LoadMenuItems();
        }

        /// <summary>
        /// 加载菜单项
        /// </summary>
        private static void LoadMenuItems()
        {
            // Takes MenuItem children from every Path element in the module file, whatever the
            // Path's name. Afterwards the list is sorted by AssemblyName; OrderBy is stable, so
            // items from one assembly keep their file order, and items with an empty assembly name
            // come first.
            MenuItems = new List<MenuItemInfo>();
            XMLProcess proc = new XMLProcess(menuItemConfigFilePath, "AddIn");
            XmlNodeList list = proc.ReadAllChild("AddIn");
            if (list != null)
            {
                foreach (var node in list)
                {
                    XmlElement parnode = node as XmlElement;
                    if (parnode != null && parnode.Name == "Path")
                    {
                        XmlNodeList nodelist = parnode.ChildNodes;
                        if (nodelist != null)
                        {
                            foreach (var subnode in nodelist)
                            {
                                var menuItem = subnode as XmlElement;
                                if (menuItem != null && menuItem.Name == "MenuItem")
                                {
                                    MenuItemInfo temp = new MenuItemInfo();
                                    temp.Id = menuItem.GetAttribute("id");
                                    // StringParser.Parse expands any ${...} tags in the label into
                                    // their current values.
                                    temp.Lable = StringParser.Parse(menuItem.GetAttribute("label"));
                                    temp.ClassName = menuItem.GetAttribute("class");
                                    // The assembly name is the text before the first dot, so
                                    // "IsFitUI.Pads.UserPad" gives "IsFitUI". A class with no dot
                                    // or a leading dot leaves AssemblyName as its empty default.
                                    if (!string.IsNullOrWhiteSpace(temp.ClassName) && temp.ClassName.IndexOf(".") > 0)
                                    {
                                        temp.AssemblyName = temp.ClassName.Substring(0, temp.ClassName.IndexOf("."));
                                    }
                                    MenuItems.Add(temp);
                                }
                            }
                        }
                    }
                }
            }
            //排序
            MenuItems = MenuItems.OrderBy(item => item.AssemblyName).ToList();
        }

        /// <summary>
        /// 加载全局系统菜单
        /// </summary>
        private static void LoadModuleItems()
        {
            // The fixed "Platform" entry is always first, ahead of the modules read from the file.
            ModuleItems = new List<MenuItemInfo>();
            ModuleItems.Add(new MenuItemInfo() { Id = "Platform", Lable = IsFitLanguageService.GetString("LNG_CustomKey2384") });
            XMLProcess proc = new XMLProcess(mainMenuConfigFilePath, "AddIn");
            XmlNodeList list = proc.ReadAllChild("AddIn");
            if (list != null)
            {
                foreach (var node in list)
                {
                    XmlElement parnode = node as XmlElement;
                    // Only the Path whose name matches systemXmlRootName is read; its MenuItem
                    // children become modules without a class or assembly name.
                    if (parnode != null && parnode.Name == "Path" && parnode.GetAttribute("name") == systemXmlRootName)
                    {
                        XmlNodeList nodelist = parnode.ChildNodes;
                        if (nodelist == null)
                        {
                            break;
                        }
                        foreach (var subnode in nodelist)
                        {
                            var menuItem = subnode as XmlElement;
                            if (menuItem != null && menuItem.Name == "MenuItem")
                            {
                                MenuItemInfo temp = new MenuItemInfo();
                                temp.Id = menuItem.GetAttribute("id");
                                temp.Lable = StringParser.Parse(menuItem.GetAttribute("label"));
                                ModuleItems.Add(temp);
                            }
                        }
                        // Stops after the first matching Path, so any later Path with the same
                        // name is ignored.
                        break;
                    }
                }
            }
        }
        #region -------------- 保存系统菜单 --------------

        /// <summary>
        /// 保存菜单配置
        /// </summary>
        /// <param name="jsPermission">菜单</param>
        /// <param name="pPermission">父菜单</param>
        public static void SaveSystemMenuConfig(JsPermission jsPermission, JsPermission pPermission)
        {
            // Types other than 1 and 2 write nothing.
            if (jsPermission.type == 1) // 模块菜单
            {
                SaveSystemModuleMenu(jsPermission);
            }
            else if (jsPermission.type == 2) // 菜单
            {
                SaveSystemMenu(jsPermission, pPermission);
            }
        }

        /// <summary>
        /// 保存菜单配置
        /// </summary>
        /// <param name="jsPermission">菜单</param>
        /// <param name="pPermission">父菜单</param>
        private static void SaveSystemMenu(JsPermission jsPermission, JsPermission pPermission)
        {
            List<XmlNodeAttributeValue> list = new List<XmlNodeAttributeValue>();
            XmlNodeAttributeValue nodevalue = new XmlNodeAttributeValue("Path", "MenuItem", "id", "name");
            nodevalue.SetUniqueAttrValue(jsPermission.code); // 设置唯一键
            // The parent key nests the menu under its module's path: parent code "Sys" gives
            // "/SharpDevelop/Workbench/MainMenu/Sys".
            nodevalue.SetParentUniqueAttrValue(systemXmlRootName + "/" + pPermission.code);
            nodevalue.SetAttributeValue("label", jsPermission.name);
            nodevalue.SetAttributeValue("class", jsPermission.className);
            list.Add(nodevalue);

            // A Pad with the same code is written too, with the menu name as its title and no
            // parent key, so it joins the path that already holds the pads.
            nodevalue = new XmlNodeAttributeValue("Path", "Pad", "id", "name"); // 面板
            nodevalue.SetUniqueAttrValue(jsPermission.code); // 设置唯一键
            nodevalue.SetAttributeValue("title", jsPermission.name);
            list.Add(nodevalue);

            // Both entries are written in a single Save call on the module file.
            XMLProcess proc = new XMLProcess(menuItemConfigFilePath, "AddIn");
            proc.Save(list);
        }

        /// <summary>
        /// 保存模块菜单配置
        /// </summary>
        /// <param name="jsPermission">模块菜单</param>
        private static void SaveSystemModuleMenu(JsPermission jsPermission)
        {
            //创建新节点
            XmlNodeAttributeValue nodevalue = new XmlNodeAttributeValue("Path", "MenuItem", "id", "name");
            nodevalue.SetUniqueAttrValue(jsPermission.code); // 设置唯一键
            // Modules are placed directly under the main-menu root path in the main-menu file.
            nodevalue.SetParentUniqueAttrValue(systemXmlRootName);
            nodevalue.SetAttributeValue("label", jsPermission.name);
            // The "Menu" type marks this entry as a submenu container rather than a command.
            nodevalue.SetAttributeValue("type", "Menu");
            //保存文件
            XMLProcess proc = new XMLProcess(mainMenuConfigFilePath, "AddIn");
            proc.Save(nodevalue);
        }
        #endregion

        #region -------------- 删除菜单配置 --------------

        /// <summary>
        /// 删除菜单配置
        /// </summary>
        /// <param name="jsPermission">要删除的菜单</param>
        public static void DeleteSystemMenuConfig(JsPermission jsPermission)
        {
            if (jsPermission.type == 1) // 模块
            {
                DeleteSystemModuleMenu(jsPermission);
            }
            else if (jsPermission.type == 2) // 菜单
            {
                DeleteSystemMenu(jsPermission);
            }
        }

        /// <summary>
        /// 删除菜单配置
        /// </summary>
        /// <param name="jsPermission">要删除的菜单</param>
        private static void DeleteSystemMenu(JsPermission jsPermission)
        {
            // Mirrors SaveSystemMenu without the parent key: the menu item and the pad are both
            // matched by the same code.
            List<XmlNodeAttributeValue> list = new List<XmlNodeAttributeValue>();
            XmlNodeAttributeValue nodevalue = new XmlNodeAttributeValue("Path", "MenuItem", "id", "name");
            nodevalue.SetUniqueAttrValue(jsPermission.code); // 设置唯一键
            nodevalue.SetAttributeValue("label", jsPermission.name);
            nodevalue.SetAttributeValue("class", jsPermission.className);
            list.Add(nodevalue);
            nodevalue = new XmlNodeAttributeValue("Path", "Pad", "id", "name");
            nodevalue.SetUniqueAttrValue(jsPermission.code); // 设置唯一键
            nodevalue.SetAttributeValue("title", jsPermission.name);
            list.Add(nodevalue);

            XMLProcess proc = new XMLProcess(menuItemConfigFilePath, "AddIn");
            // Both entries are removed in a single Delete call on the module file.
            proc.Delete(list);
        }

        /// <summary>
        /// 删除模块菜单配置
        /// </summary>
        /// <param name="jsPermission">模块菜单</param>
        private static void DeleteSystemModuleMenu(JsPermission jsPermission)
        {
            // Mirrors SaveSystemModuleMenu without the parent key, matching on the module's code
            // in the main-menu file.
            XmlNodeAttributeValue nodevalue = new XmlNodeAttributeValue("Path", "MenuItem", "id", "name");
            nodevalue.SetUniqueAttrValue(jsPermission.code); // 设置唯一键
            nodevalue.SetAttributeValue("label", jsPermission.name);
            nodevalue.SetAttributeValue("type", "Menu");
            XMLProcess proc = new XMLProcess(mainMenuConfigFilePath, "AddIn");
            proc.Delete(nodevalue);
        }
        #endregion

        /// <summary>
        /// Returns the reflected instances for one assembly, building ClassInfos on the first call
        /// if it does not exist yet.
        /// </summary>
        public static List<IPermissionControlInfo> GetDllClass(string assemblyName)
        {
            foreach (var item in ClassInfos.Keys)
            {
                if (item.AssemblyName.Equals(assemblyName))
                {
                    return ClassInfos[item];
                }
            }
            // Returned when no reflected type carries this assembly name, so callers get null
            // rather than an empty list.
            return null;
        }
    }

    /// <summary>
    /// 菜单项
    /// </summary>
    public class MenuItemInfo
    {
        /// <summary>
        /// 菜单项ID
        /// </summary>
        public string Id
        {
            get;
            set;
        }
        /// <summary>
        /// 菜单项名称
        /// </summary>
        public string Lable
        {
            get;
            set;
        }
        /// <summary>
        /// 所属类
        /// </summary>
        public string ClassName
        {
            get
            {
                return this.className;
            }
            set
            {
                this.className = value;
            }
        }
        /// <summary>
        /// ClassName and AssemblyName start as empty strings rather than null, which keeps the
        /// checks in LoadMenuItems and the sort by AssemblyName free of nulls.
        /// </summary>
        private string className = string.Empty;
        /// <summary>
        /// 所属程序集
        /// </summary>
        public string AssemblyName
        {
            get
            {
                return assemblyName;
            }
            set
            {
                assemblyName = value;
            }
        }
        private string assemblyName = string.Empty;
        /// <summary>
        /// 显示名
        /// </summary>
        public string DisplayName
        {
            get
            {
                // For example, Lable "Users", AssemblyName "IsFitUI" and Id "UserPad" give
                // "Users-(IsFitUI-UserPad)"; module items show "()" parts with an empty assembly
                // name.
                return string.Format("{0}-({1}-{2})", Lable, AssemblyName, Id);
            }
        }

        /// <summary>
        /// Controls that display the object through ToString show DisplayName.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
