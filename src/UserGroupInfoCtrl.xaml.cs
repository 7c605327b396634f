/*
 * Code-behind for an empty user-group info control: the constructor only loads the XAML, whose
 * grid has no children, and the class adds no members.
 */
using System.Windows.Controls;
using System.Windows;
using IsFitBusiness.User.Mananger;
using IsFitBusiness.User.jsObj;
using IsFitCommon.Common;
using IsFitDomain.Common;
using IsFitDomain.Const;

namespace JalneLix
{
    /// <summary>
    /// UserGroupInfoCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class UserGroupInfoCtrl : UserControl
    {
        public UserGroupInfoCtrl()
        {
            InitializeComponent();
        }
    }
}
