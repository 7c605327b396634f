/*
 * Shows user groups: the markup places add, edit and delete buttons above a virtual tree, and the
 * code-behind only builds that layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GARNOVIA.Common;
using EntityClass;
using GARNOVIA.Common.Config.Model;

using GarnoViaComUI;
using GarnoViaComUI.Ctrl;
using GARNOVIA_COMMON.JSONRPC;
using GarnoViaComUI.Windows;
using GarnoViaCommon.Common;
using GarnoViaCommon.Config.Common;
using GarnoViaDomain.Model;
using JalneLix.Manager;
using GarnoViaBusiness.User.jsObj;
using JalneLix.Model;
using GarnoViaBusiness.User.Mananger;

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
