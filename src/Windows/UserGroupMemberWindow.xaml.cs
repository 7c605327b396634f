/*
 * Shows the members of one user group in a read-only grid with rows numbered from 1. The window
 * takes 80% of the work area; after it loads, a background task fetches the members and posts the
 * result to the UI thread, where an error is shown and the grid left empty.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IsFitBusiness.User.jsObj;
using IsFitComUI.Ctrl;
using IsFitBusiness.User.Mananger;
using IsFitComUI.Windows;
using System.Threading.Tasks;
using ISFIT_COMMON.JSONRPC;
namespace JalneLix.Windows
{
    /// <summary>
    /// UserGroupMemberWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserGroupMemberWindow : IsFitWindow
    {
        private JsUserGroup userGroup;
        public UserGroupMemberWindow(JsUserGroup userGroup)
        {
            InitializeComponent();
            SetWindowSize();
            this.userGroup = userGroup;
            this.Loaded += (sender, e) =>
            {
                Task task = new Task(() => { LoadData(); });
                task.Start();
            };
        }

        private void LoadData()
        {
            List<JsUserInfomation> lstUsers = new List<JsUserInfomation>();
            SendError result = UserGroupManager.Instance.GetGroupMember(userGroup, ref lstUsers);
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (result != null)
                {
                    MsgBox.Error(result);
                    return;
                }
                grdGroupUsers.ItemsSource = lstUsers;
            }));
        }

        private void SetWindowSize()
        {
            // For a 1920×1040 work area this gives 1536×832.
            this.Width = SystemParameters.WorkArea.Width * 0.8;
            this.Height = SystemParameters.WorkArea.Height * 0.8;
        }

        private void grdGroupUsers_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row shows 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
