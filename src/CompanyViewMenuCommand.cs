/*
 * Opens the company view from a menu click or a voice command, and describes this command for
 * permission setup. The constructor registers open and close phrases with the speech recognizer
 * and then activates this object as their handler. Run and the open action focus an existing
 * CompanyViewContent if one is open; otherwise they create and show a new one. The close action
 * closes the window of that type. Unlike the business settings and device setup commands, this one
 * exposes five named buttons for finer permission control.
 */
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop.Gui;
using IsFitComUI.Ctrl;
using IsFitCommon.Common;
using IsFitDomain.Interface;
using System.Collections.Generic;
using IsFitComUI.Ctrl.ViewContent;

namespace JalneLix
{
    public class CompanyViewMenuCommand : AbstractMenuCommand, ISpeechCommand, IPermissionControlInfo
    {
        public CompanyViewMenuCommand()
        {
            AddCommand();
            IsFitComUI.Ctrl.SpeechRecognition.ActivateCommand(this);
        }
        /// <summary>
        /// Returns as soon as the first CompanyViewContent is found and focused, so the company
        /// view is never opened twice through this command.
        /// </summary>
        public override void Run()
        {
            foreach (IViewContent content in ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.Workbench.ViewContentCollection)
            {
                if (content is CompanyViewContent)
                {
                    content.WorkbenchWindow.SelectWindow();
                    return;
                }
            }
            //实例化并打开视图
            var view = new CompanyViewContent();
            ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.Workbench.ShowView(view);
        }

        /// <summary>
        /// The open and close entries share a group label and this class's full name, so the
        /// recognizer can route both phrases back to Execute with their own action.
        /// </summary>
        public void AddCommand()
        {
            IsFitComUI.Ctrl.SpeechRecognition.AddCommand(IsFitLanguageService.GetString("LNG_CustomKey2394"), IsFitLanguageService.GetString("LNG_CustomKey2395"), IsFitLanguageService.GetString("LNG_CustomKey2396"), this.GetType().FullName, IsFitComUI.Ctrl.CommandAction.OpenForm);
            IsFitComUI.Ctrl.SpeechRecognition.AddCommand(IsFitLanguageService.GetString("LNG_CustomKey2397"), IsFitLanguageService.GetString("LNG_CustomKey2398"), IsFitLanguageService.GetString("LNG_CustomKey2396"), this.GetType().FullName, IsFitComUI.Ctrl.CommandAction.CloseForm);
        }
        /// <summary>
        /// The reply is the localized prefix plus the recognized text. It becomes empty only when a
        /// close request finds no window to close (CloseWindow returns false). Actions other than
        /// open and close fall through with the prefixed text.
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
                    if (!ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.CloseWindow(typeof(CompanyViewContent)))
                    {
                        msg = string.Empty;
                    }
                    break;
            }
            return msg;
        }

        public string ClassName
        {
            get { return GetType().FullName; }
        }

        public string ClassDisplayName
        {
            get
            {
                return string.Format(IsFitLanguageService.GetString("LNG_CustomKey2399"), ClassName);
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
        /// Each read builds a new list of the five button names that permission setup can control
        /// separately within the company view.
        /// </summary>
        public List<string> UINames
        {
            get
            {
                return new List<string> { 
                     "btnAdd",
                        "btnDelete",
                        "btnEdit",
                        "btnSearch",
                    "btnCompanyUser"
                };
            }
        }
    }
}
