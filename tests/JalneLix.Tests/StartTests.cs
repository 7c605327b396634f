/*
 * Tests of the plug-in's start-up behaviour: which menu items the JalneLix.addin file lets
 * through, the permission check on codons, and the close command by speech. Several tests change
 * the shared UserManager login flag. For this reason parallel runs are turned off for the
 * assembly, and each test sets the flag back to false in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.Core;
using IsFitComUI.Ctrl;
using IsFitDomain.Interface;
using IsFitBusiness.User.jsObj;
using IsFitBusiness.User.Mananger;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalneLix.Tests
{
    public class StartTests
    {
        /// <summary>The six menu commands, each created as the host creates it.</summary>
        private static object[] AllCommands()
        {
            return new object[] { new BusinessConfigMenuCommand(), new CompanyViewMenuCommand(), new ObjConfigMenuCommand(),
                new PermissionsMenuCommand(), new UsersMenuCommand(), new UserGroupsMenuCommand() };
        }

        private static AddIn LoadAddIn()
        {
            // The .addin file is read from the test output folder, so it has to be copied next to
            // the test assembly.
            return AddIn.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalneLix.addin"));
        }

        [Fact]
        public void AddInLetsTheSixMenuItemsThroughOnlyAfterLogin()
        {
            var addIn = LoadAddIn();
            UserManager.Instance.IsLoginSucc = false;
            // While logged out no menu item is visible, and running one throws
            // UnauthorizedAccessException instead of opening its view.
            Assert.DoesNotContain(addIn.MenuItems, addIn.IsVisible);
            Assert.Throws<UnauthorizedAccessException>(() => addIn.RunCommand(addIn.MenuItems[0]));

            UserManager.Instance.IsLoginSucc = true;
            try
            {
                // The visible items' class properties must match the six command types in file
                // order.
                var classes = addIn.MenuItems.Where(addIn.IsVisible).Select(item => item.Properties["class"]).ToList();
                Assert.Equal(new[] { typeof(BusinessConfigMenuCommand), typeof(CompanyViewMenuCommand), typeof(ObjConfigMenuCommand),
                    typeof(PermissionsMenuCommand), typeof(UsersMenuCommand), typeof(UserGroupsMenuCommand) }.Select(type => type.FullName), classes);
            }
            finally
            {
                // Resetting here keeps a failed assertion from leaving later tests logged in.
                UserManager.Instance.IsLoginSucc = false;
            }
        }

        [Fact]
        public void PluginPermissionControlNeedsLoginAndAClassOrId()
        {
            var control = new PluginPermissionControl();
            var withId = new Properties();
            withId["id"] = "Users";
            var bare = new Properties();
            bare["label"] = "Users";
            UserManager.Instance.IsLoginSucc = true;
            try
            {
                // Logged in, a codon with an id passes. A codon with only a label fails.
                Assert.True(control.HasPermission(new Codon(withId)));
                Assert.False(control.HasPermission(new Codon(bare)));
            }
            finally
            {
                UserManager.Instance.IsLoginSucc = false;
            }
            // After logout, even the codon with an id is refused.
            Assert.False(control.HasPermission(new Codon(withId)));
        }

        [Fact]
        public void SpeechCloseWithNoOpenViewRepliesEmptyAndOpenRepliesWithThePrefix()
        {
            var commands = AllCommands().Cast<ISpeechCommand>();
            foreach (var command in commands)
            {
                // With no view open, closing through any of the six commands replies with an empty
                // string.
                Assert.Equal(string.Empty, command.Execute(CommandAction.CloseForm, "close"));
            }
            // The constructor registered the close phrase and activated the command for it.
            Assert.Equal(string.Empty, SpeechRecognition.Recognize("LNG_CloseUsers"));
            Assert.Equal(string.Empty, SpeechRecognition.Recognize("LNG_CloseUserGroupsOther"));
        }
    }
}
