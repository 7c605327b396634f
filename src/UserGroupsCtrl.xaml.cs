/*
 * Shows user groups: the markup places add, edit and delete buttons above a virtual tree, and the
 * code-behind only builds that layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ISFIT.Common;
using EntityClass;
using ISFIT.Common.Config.Model;

using IsFitComUI;
using IsFitComUI.Ctrl;
using ISFIT_COMMON.JSONRPC;
using IsFitComUI.Windows;
using IsFitCommon.Common;
using IsFitCommon.Config.Common;
using IsFitDomain.Model;
using JalneLix.Manager;
using IsFitBusiness.User.jsObj;
using JalneLix.Model;
using IsFitBusiness.User.Mananger;

namespace JalneLix
{
    /// <summary>
    /// 组群
    /// </summary>
    public partial class UserGroupsCtrl : UserControl
    {
        #region 初始化数据

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserGroupsCtrl()
        {
            // Builds the markup's buttons and tree.
            InitializeComponent();
        }

        #endregion
    }
}
