/*
 * Opens the business settings view from a menu click or a voice command, and describes itself for
 * permission setup. The constructor registers an open phrase and a close phrase with the speech
 * recognizer, then activates this object so that Execute is called back with the matching action.
 * Run and the open action both bring an existing view to the front instead of creating a second
 * one. The close action asks the workbench to close the window of that view type.
 */
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop.Gui;
using IsFitComUI.Ctrl;
using IsFitCommon.Common;
using IsFitDomain.Interface;
using System.Collections.Generic;

namespace JalneLix
{
    public class BusinessConfigMenuCommand : AbstractMenuCommand, ISpeechCommand, IPermissionControlInfo
    {
        /// <summary>
        /// Registration comes before ActivateCommand so that both phrases already exist when this
        /// object is hooked up as their handler.
        /// </summary>
        public BusinessConfigMenuCommand()
        {
            AddCommand();
            IsFitComUI.Ctrl.SpeechRecognition.ActivateCommand(this);
        }
        /// <summary>
        /// Scans every open view content, and the first BusinessConfigViewContent found is focused
        /// before the method returns, so this path opens at most one such view.
        /// </summary>
        public override void Run()
        {
            foreach (IViewContent content in ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.Workbench.ViewContentCollection)
            {
                if (content is BusinessConfigViewContent)
                {
                    content.WorkbenchWindow.SelectWindow();
                    return;
                }
            }
            //实例化并打开视图
            BusinessConfigViewContent view = new BusinessConfigViewContent();
            ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.Workbench.ShowView(view);
        }

        /// <summary>
        /// The reply is the localized prefix followed by the recognized text, for example prefix +
        /// text. For CloseForm, the reply becomes an empty string when CloseWindow returns false.
        /// Any other action leaves the reply unchanged and does nothing else.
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
                    if (!ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.CloseWindow(typeof(BusinessConfigViewContent)))
                    {
                        msg = string.Empty;
                    }
                    break;
            }
            return msg;
        }

        /// <summary>
        /// Both entries share the same group label and this class's full name, and differ only in
        /// their phrases and in the action that Execute later receives.
        /// </summary>
        public void AddCommand()
        {
            IsFitComUI.Ctrl.SpeechRecognition.AddCommand(IsFitLanguageService.GetString("LNG_CustomKey2388"), IsFitLanguageService.GetString("LNG_CustomKey2389"), IsFitLanguageService.GetString("LNG_CustomKey2323"), this.GetType().FullName, IsFitComUI.Ctrl.CommandAction.OpenForm);
            IsFitComUI.Ctrl.SpeechRecognition.AddCommand(IsFitLanguageService.GetString("LNG_CustomKey2390"), IsFitLanguageService.GetString("LNG_CustomKey2391"), IsFitLanguageService.GetString("LNG_CustomKey2323"), this.GetType().FullName, IsFitComUI.Ctrl.CommandAction.CloseForm);
        }
        public string ClassName
        {
            get { return GetType().FullName; }
        }

        public string ClassDisplayName
        {
            get
            {
                return string.Format(IsFitLanguageService.GetString("LNG_CustomKey2392"), ClassName);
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
        /// This command names no UI controls for permission checks, and each read returns a new
        /// empty list.
        /// </summary>
        public List<string> UINames
        {
            get
            {
                return new List<string>();
            }
        }
    }
}
