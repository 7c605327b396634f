/*
 * Opens the device setup view from a menu click or a voice command, and reports class and assembly
 * names for permission setup. The constructor registers an open phrase and a close phrase with the
 * speech recognizer and then activates this object, so Execute receives the matching action later.
 * Opening focuses an existing ObjConfigViewContent rather than adding another. Closing asks the
 * workbench to close a window of that type.
 */
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop.Gui;
using IsFitComUI.Ctrl;
using IsFitCommon.Common;
using IsFitDomain.Interface;
using System.Collections.Generic;

namespace JalneLix
{
    public class ObjConfigMenuCommand : AbstractMenuCommand, ISpeechCommand, IPermissionControlInfo
    {
        public ObjConfigMenuCommand()
        {
            AddCommand();
            IsFitComUI.Ctrl.SpeechRecognition.ActivateCommand(this);
        }
        /// <summary>
        /// Only the first matching view is focused before returning; a new view is created only
        /// when the loop finds none.
        /// </summary>
        public override void Run()
        {
            foreach (IViewContent content in ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.Workbench.ViewContentCollection)
            {
                if (content is ObjConfigViewContent)
                {
                    content.WorkbenchWindow.SelectWindow();
                    return;
                }
            }
            //实例化并打开视图
            var objView = new ObjConfigViewContent();
            ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.Workbench.ShowView(objView);
        }

        /// <summary>
        /// Both phrases use the same group label and class name, and are told apart by the
        /// CommandAction passed back to Execute.
        /// </summary>
        public void AddCommand()
        {
            IsFitComUI.Ctrl.SpeechRecognition.AddCommand(IsFitLanguageService.GetString("LNG_CustomKey2401"), IsFitLanguageService.GetString("LNG_CustomKey2402"), IsFitLanguageService.GetString("LNG_DeviceConfig"), this.GetType().FullName, IsFitComUI.Ctrl.CommandAction.OpenForm);
            IsFitComUI.Ctrl.SpeechRecognition.AddCommand(IsFitLanguageService.GetString("LNG_CustomKey2403"), IsFitLanguageService.GetString("LNG_CustomKey2404"), IsFitLanguageService.GetString("LNG_DeviceConfig"), this.GetType().FullName, IsFitComUI.Ctrl.CommandAction.CloseForm);
        }
        /// <summary>
        /// Builds the reply from the localized prefix and the heard text. It clears the reply when
        /// CloseWindow reports false for the close action. Other actions return the prefixed text
        /// unchanged.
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
                    if (!ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.CloseWindow(typeof(ObjConfigViewContent)))
                    {
                        msg = string.Empty;
                    }
                    break;
            }
            return msg;
        }


        public string AssemblyDisplayName
        {
            get
            {
                return string.Format(IsFitLanguageService.GetString("LNG_CustomKey2393"), AssemblyName);
            }
        }

        public string AssemblyName
        {
            get { return "JalneLix.dll"; }
        }

        public string ClassDisplayName
        {
            get
            {
                return string.Format(IsFitLanguageService.GetString("LNG_CustomKey2405"), ClassName);
            }
        }

        public string ClassName
        {
            get { return GetType().FullName; }
        }

        /// <summary>
        /// No controls are named for permission checks; a new empty list is returned each time.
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
