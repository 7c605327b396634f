/*
 * Opens the user-group management view from a menu click or a voice command, and reports class and
 * assembly names for permission setup. The constructor registers open and close phrases and
 * activates this object so that Execute is called back. Opening focuses an existing
 * UserGroupsViewContent if one is open, and otherwise shows a new one. Closing asks the workbench
 * to close that view type.
 */
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop.Gui;
using IsFitComUI.Ctrl;
using IsFitCommon.Common;
using IsFitDomain.Interface;
using System.Collections.Generic;

namespace JalneLix
{
    public class UserGroupsMenuCommand : AbstractMenuCommand, ISpeechCommand, IPermissionControlInfo
    {
        public UserGroupsMenuCommand()
        {
            AddCommand();
            IsFitComUI.Ctrl.SpeechRecognition.ActivateCommand(this);
        }
        /// <summary>
        /// Replies with the localized prefix plus the heard text. The reply is emptied when the
        /// close action finds no window to close. Any other action returns the prefixed text with
        /// no effect.
        /// </summary>
        public string Execute(IsFitComUI.Ctrl.CommandAction action, string text)
        {
            var msg = IsFitLanguageService.GetString("LNG_ForYou") + text;
            switch (action)
            {
                case CommandAction.OpenForm:
                    Run();
                    break;
                case CommandAction.CloseForm:
                    if (!ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.CloseWindow(typeof(UserGroupsViewContent)))
                    {
                        msg = string.Empty;
                    }
                    break;
            }
            return msg;
        }

        /// <summary>
        /// Both phrases carry the same group label and this class name and differ only in the
        /// action passed to Execute.
        /// </summary>
        public void AddCommand()
        {
            IsFitComUI.Ctrl.SpeechRecognition.AddCommand(IsFitLanguageService.GetString("LNG_OpenUserGroups"), IsFitLanguageService.GetString("LNG_OpenUserGroupsOther"), IsFitLanguageService.GetString("LNG_UserGroupManage"), this.GetType().FullName, IsFitComUI.Ctrl.CommandAction.OpenForm);
            IsFitComUI.Ctrl.SpeechRecognition.AddCommand(IsFitLanguageService.GetString("LNG_CloseUserGroups"), IsFitLanguageService.GetString("LNG_CloseUserGroupsOther"), IsFitLanguageService.GetString("LNG_UserGroupManage"), this.GetType().FullName, IsFitComUI.Ctrl.CommandAction.CloseForm);
        }

        /// <summary>
        /// Stops at the first UserGroupsViewContent found, focusing it, so only one is opened
        /// through this command.
        /// </summary>
        public override void Run()
        {
            foreach (IViewContent content in ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.Workbench.ViewContentCollection)
            {
                if (content is UserGroupsViewContent)
                {
                    content.WorkbenchWindow.SelectWindow();
                    return;
                }
            }
            //实例化并打开视图
            var view = new UserGroupsViewContent();
            ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.Workbench.ShowView(view);
        }

        public string ClassName
        {
            get { return GetType().FullName; }
        }

        public string ClassDisplayName
        {
            get
            {
                return string.Format(IsFitLanguageService.GetString("LNG_UserGroupsClassName"), ClassName);
            }
        }

        public string AssemblyName
        {
            get { return "JalneLix.dll"; }
        }

        public string AssemblyDisplayName
        {
            get
            {
                return string.Format(IsFitLanguageService.GetString("LNG_CustomKey2393"), AssemblyName);
            }
        }

        /// <summary>
        /// Each read returns a new list of the buttons that permission setup can control in this
        /// view.
        /// </summary>
        public List<string> UINames
        {
            get
            {
                return new List<string> {
                    "btnAdd",
                    "btnEdit",
                    "btnDelete",
                    "btnGroupMember",
                    "btnRelateMonitored"
                };
            }
        }
    }
}
