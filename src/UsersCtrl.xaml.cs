/*
 * Code-behind for a user grid whose rows carry Edit, Reset password and Delete hyperlinks. Each
 * handler passes the hyperlink's Tag to the matching UsersVM method and does nothing when the Tag
 * is null or the DataContext is not a UsersVM.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JalneLix
{
    /// <summary>
    /// UsersCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class UsersCtrl : UserControl
    {
        public UsersCtrl()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            UsersVM vm = this.DataContext as UsersVM;
            Hyperlink hl = e.Source as Hyperlink;
            if (hl.Tag != null && vm != null)
            {
                // In the XAML the Tag is bound to the whole row item, so UsersVM receives the row
                // object itself.
                vm.EditUser(hl.Tag);
            }
        }

        private void ResetPassword_Click(object sender, RoutedEventArgs e)
        {
            UsersVM vm = this.DataContext as UsersVM;
            Hyperlink hl = e.Source as Hyperlink;
            if (hl.Tag != null && vm != null)
            {
                vm.ResetPassword(hl.Tag);
            }
        }

        private void UserDelete_Click(object sender, RoutedEventArgs e)
        {
            UsersVM vm = this.DataContext as UsersVM;
            Hyperlink hl = e.Source as Hyperlink;
            if (hl.Tag != null && vm != null)
            {
                vm.DeleteUser(hl.Tag);
            }
        }
    }
}
