/*
 * Shows the user tab, with a UsersVM view model attached to an empty markup grid.
 */
using System.Windows;
using System.Windows.Controls;
using ISFIT.Common;
using IsFitBusiness.User.jsObj;
using IsFitBusiness.User.Mananger;
using IsFitCommon.Common;
using IsFitComUI.Ctrl;
using IsFitComUI.Windows;
using ISFIT_COMMON.JSONRPC;
using EntityClass;
using JalneLix.Manager;
using JalneLix.Model;
using IsFitComUI;
using ISFIT.Common.Config.Model;
using IsFitCommon.Config.Common;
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
            this.DataContext = new UsersVM();
        }

        #endregion
    }
}
