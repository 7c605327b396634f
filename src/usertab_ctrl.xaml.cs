/*
 * Shows the user tab, with a UsersVM view model attached to an empty markup grid.
 */
using System.Windows;
using System.Windows.Controls;
using GARNOVIA.Common;
using GarnoViaBusiness.User.jsObj;
using GarnoViaBusiness.User.Mananger;
using GarnoViaCommon.Common;
using GarnoViaComUI.Ctrl;
using GarnoViaComUI.Windows;
using GARNOVIA_COMMON.JSONRPC;
using EntityClass;
using JalneLix.Manager;
using JalneLix.Model;
using GarnoViaComUI;
using GARNOVIA.Common.Config.Model;
using GarnoViaCommon.Config.Common;
namespace JalneLix
{
    /// <summary>
    /// 用户的人员选项卡
    /// </summary>
    public partial class UserTabCtrl : UserControl
    {
        #region 初始化数据

        public UserTabCtrl()
        {
            InitializeComponent();
            // Each instance gets its own UsersVM, and child elements inherit it as their
            // DataContext.
            UsersVM usersVM = new UsersVM();
            this.DataContext = usersVM;
        }

        #endregion
    }
}
