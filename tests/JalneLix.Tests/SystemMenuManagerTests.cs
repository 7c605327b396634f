/*
 * Tests SystemMenuManager against copies of the shipped .addin files in an AddIns folder beside
 * the test output folder. Saves and deletes write into those files but leave the static
 * ModuleItems and MenuItems lists alone, so the tests reload the lists by reflection. Each test
 * that adds an entry removes it again, which lets the other tests see the shipped contents. Class
 * grouping is checked through a proxy in a second application domain.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using IsFitBusiness.User.jsObj;
using JalneLix.Manager;
using Xunit;

namespace JalneLix.Tests
{
    /// <summary>Works on the copies of the shipped .addin files where SystemMenuManager finds them from the test host.</summary>
    public class SystemMenuManagerTests
    {
        /// <summary>
        /// BaseDirectory ends with a separator, so two GetDirectoryName calls are needed to step
        /// one folder up. For example, "/a/b/bin/" gives "/a/b/bin" and then "/a/b", and the files
        /// are read from "/a/b/AddIns".
        /// </summary>
        private static readonly string addInsDirectory =
            Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory)), "AddIns");
        private static readonly string mainFile = Path.Combine(addInsDirectory, "ICSharpCode.SharpDevelop.addin");
        private static readonly string moduleFile = Path.Combine(addInsDirectory, "IsFitUI.addin");

        /// <summary>Saves do not reload the lists, so the tests reload them as the next start would.</summary>
        private static void Reload()
        {
            foreach (var name in new[] { "LoadModuleItems", "LoadMenuItems" })
            {
                // Modules are loaded before menus. If either private method is renamed, GetMethod
                // returns null and the Invoke call throws.
                typeof(SystemMenuManager).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
        }

        private static XElement Element(string file, string tag, string id)
        {
            // SingleOrDefault gives null when the id is absent and throws when it appears twice,
            // so a duplicated element fails the test.
            return XDocument.Load(file).Descendants(tag).SingleOrDefault(item => (string)item.Attribute("id") == id);
        }

        [Fact]
        public void LoadsThePlatformAndModulesThenEveryMenuSortedByAssembly()
        {
            Reload();
            Assert.Equal(new[] { "Platform", "System", "Monitor" }, SystemMenuManager.ModuleItems.Select(item => item.Id));
            // Menus come from both files and are ordered by assembly, so the IsFitUI item comes
            // before the three JalneLix items.
            Assert.Equal(new[] { "AlarmPad", "Users", "UserGroups", "Permissions" }, SystemMenuManager.MenuItems.Select(item => item.Id));
            Assert.Equal(new[] { "IsFitUI", "JalneLix", "JalneLix", "JalneLix" }, SystemMenuManager.MenuItems.Select(item => item.AssemblyName));
            Assert.Equal("Users-(JalneLix-Users)", SystemMenuManager.MenuItems[1].ToString());
        }

        [Fact]
        public void MenuIsSavedUnderItsModuleWithAPadMovedByADragAndDeletedWithIt()
        {
            var menu = new JsPermission { code = "TestMenu", name = "Test menu", className = "JalneLix.TestMenu", type = 2 };
            // A type-2 menu saved under the module coded System becomes a MenuItem in
            // IsFitUI.addin under that module's main-menu path. A Pad with the same id, titled
            // with the menu's name, is added under the pads path.
            SystemMenuManager.SaveSystemMenuConfig(menu, new JsPermission { code = "System", type = 1 });
            var item = Element(moduleFile, "MenuItem", "TestMenu");
            Assert.Equal("/SharpDevelop/Workbench/MainMenu/System", (string)item.Parent.Attribute("name"));
            Assert.Equal("JalneLix.TestMenu", (string)item.Attribute("class"));
            var pad = Element(moduleFile, "Pad", "TestMenu");
            Assert.Equal("Test menu", (string)pad.Attribute("title"));
            Assert.Equal("/SharpDevelop/Workbench/Pads", (string)pad.Parent.Attribute("name"));
            Reload();
            Assert.Contains(SystemMenuManager.MenuItems, info => info.Id == "TestMenu" && info.AssemblyName == "JalneLix");

            // Saving the same menu under Monitor moves its MenuItem there, and the Pad stays
            // single rather than being copied.
            SystemMenuManager.SaveSystemMenuConfig(menu, new JsPermission { code = "Monitor", type = 1 });
            Assert.Equal("/SharpDevelop/Workbench/MainMenu/Monitor", (string)Element(moduleFile, "MenuItem", "TestMenu").Parent.Attribute("name"));
            Assert.Single(XDocument.Load(moduleFile).Descendants("Pad"), pad => (string)pad.Attribute("id") == "TestMenu");

            // Deleting removes both the MenuItem and its Pad, which returns the module file to its
            // shipped contents.
            SystemMenuManager.DeleteSystemMenuConfig(menu);
            Assert.Null(Element(moduleFile, "MenuItem", "TestMenu"));
            Assert.Null(Element(moduleFile, "Pad", "TestMenu"));
            Reload();
            Assert.DoesNotContain(SystemMenuManager.MenuItems, info => info.Id == "TestMenu");
        }

        [Fact]
        public void ModuleIsSavedInTheMainFileAndOtherTypesWriteNothing()
        {
            var module = new JsPermission { code = "TestModule", name = "Test module", type = 1 };
            // A type-1 module saved with no parent goes into the main file, directly under the
            // main menu with type "Menu", and nothing goes into the module file. After a reload it
            // is the last module.
            SystemMenuManager.SaveSystemMenuConfig(module, null);
            var item = Element(mainFile, "MenuItem", "TestModule");
            Assert.Equal("/SharpDevelop/Workbench/MainMenu", (string)item.Parent.Attribute("name"));
            Assert.Equal("Menu", (string)item.Attribute("type"));
            Assert.Null(Element(moduleFile, "MenuItem", "TestModule"));
            Reload();
            Assert.Equal("TestModule", SystemMenuManager.ModuleItems.Last().Id);

            SystemMenuManager.DeleteSystemMenuConfig(module);
            Assert.Null(Element(mainFile, "MenuItem", "TestModule"));

            // Both files are captured as text, so that a type-3 button saved and then deleted can
            // be shown to change neither file.
            var before = File.ReadAllText(mainFile) + File.ReadAllText(moduleFile);
            var button = new JsPermission { code = "TestButton", name = "Test button", type = 3 };
            SystemMenuManager.SaveSystemMenuConfig(button, module);
            SystemMenuManager.DeleteSystemMenuConfig(button);
            Assert.Equal(before, File.ReadAllText(mainFile) + File.ReadAllText(moduleFile));
        }

        /// <summary>
        /// Under Mono, reflecting over every type of JalneLix.dll marks its WPF view contents as broken
        /// for the rest of the domain, so the grouping is read in a domain of its own.
        /// </summary>
        public class Grouping : MarshalByRefObject
        {
            /// <summary>The key of the assembly's group, then the group's classes; null for an unknown assembly.</summary>
            public string[] Read(string assemblyName)
            {
                // GetDllClass answers null for an unknown assembly. Only type names cross back to
                // the calling domain, as a string array.
                var classes = SystemMenuManager.GetDllClass(assemblyName);
                return classes == null ? null : SystemMenuManager.ClassInfos.Keys.Where(classes.Contains)
                    .Concat(classes).Select(info => info.GetType().Name).ToArray();
            }
        }

        [Fact]
        public void ClassesAreGroupedByAssemblyName()
        {
            // The new domain uses the same base directory, so it can load both the test assembly
            // and the plug-in assembly.
            var domain = AppDomain.CreateDomain("Grouping", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                // The returned object is a proxy, and Read runs inside the other domain.
                var grouping = (Grouping)domain.CreateInstanceAndUnwrap(typeof(Grouping).Assembly.FullName, typeof(Grouping).FullName);
                var names = grouping.Read("JalneLix.dll");
                // The names are sorted ordinally, so the order in which reflection finds the
                // classes does not matter. The group must hold exactly the six command classes,
                // which also means only one ClassInfos key belongs to it.
                Assert.Equal(new[] { typeof(BusinessConfigMenuCommand), typeof(CompanyViewMenuCommand), typeof(ObjConfigMenuCommand),
                    typeof(PermissionsMenuCommand), typeof(UserGroupsMenuCommand), typeof(UsersMenuCommand) }.Select(type => type.Name),
                    names.Skip(1).OrderBy(name => name, StringComparer.Ordinal));
                Assert.Contains(names[0], names.Skip(1));
                Assert.Null(grouping.Read("Unknown.dll"));
            }
            finally
            {
                // Unloading in finally discards the domain even when an assertion fails.
                AppDomain.Unload(domain);
            }
        }
    }
}
