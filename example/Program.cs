/*
 * A host example: signs the stand-in's stored super administrator in, loads JalneLix.dll through its
 * .addin file as the workbench does, prints the menu items that the plug-in's condition lets
 * through, and runs the command whose menu id or class is given on the command line, printing the
 * view content it opened or why it could not.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop.Gui;
using IsFitBusiness.User.Mananger;

namespace Example
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var admin = UserInfoManager.Instance.QueryUsers("-1").First(user => user.groupType == 1);
            UserManager.Instance.IsLoginSucc = true;
            UserManager.Instance.UserId = admin.userId;
            UserManager.Instance.Pswd = admin.password;
            UserInfoManager.Instance.LoginUserDetail = admin;

            var addIn = AddIn.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalneLix.addin"));
            foreach (var item in addIn.MenuItems.Where(addIn.IsVisible))
            {
                Console.WriteLine("{0}\t{1}", item.Properties["id"], item.Properties["class"]);
            }
            if (args.Length == 0)
            {
                return 0;
            }
            var codon = addIn.MenuItems.FirstOrDefault(item => item.Properties["id"] == args[0] || item.Properties["class"].EndsWith(args[0]));
            if (codon == null)
            {
                Console.WriteLine("No menu item " + args[0]);
                return 1;
            }
            try
            {
                addIn.RunCommand(codon);
                var view = WorkbenchSingleton.Workbench.ActiveViewContent;
                Console.WriteLine("Opened {0} \"{1}\"", view.GetType().FullName, view.TitleName);
                return 0;
            }
            catch (Exception ex)
            {
                for (var inner = ex; inner != null; inner = inner.InnerException)
                {
                    Console.WriteLine("{0}: {1}", inner.GetType().FullName, inner.Message);
                }
                return 2;
            }
        }
    }
}
