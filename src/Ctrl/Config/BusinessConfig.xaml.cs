/*
 * Settings page for choosing the preferred business module. LoadData finds the ILoadBusiness
 * implementations by reflection and skips types whose name contains "StartBussiness". It adds one
 * radio button per remaining module and checks the one whose full type name equals the saved
 * PriorityBusinness. After confirmation, Save runs inside a progress box: it writes the checked
 * module's full type name to the user XML file, or deletes the saved entry when nothing is
 * checked, and then calls GetWorthObjs. Reset unchecks every button without saving.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using IsFitDomain.Interface;
using IsFitBusiness.ObjM.Extend;
using IsFitBusiness.ObjM.Manager;
using IsFitComUI.Helper;
using IsFitComUI.Windows;
using IsFitCommon.Common;
using System.Threading;


namespace JalneLix.Ctrl.Config
{
    /// <summary>
    /// BusinessConfig.xaml 的交互逻辑
    /// </summary>
    public partial class BusinessConfig : UserControl
    {
        public BusinessConfig()
        {
            InitializeComponent();
            LoadData();
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        void LoadData()
        {
            //清空
            spBusinessItems.Children.Clear();
            //组装界面
            var allBusiness = ReflexHelper.GetObjectByInterface(typeof(ILoadBusiness));
            var businessConfig = ObjCfgManager.Instance.GetTradeBusinnessConfig();
            if (allBusiness != null)
            {
                foreach (var business in allBusiness)
                {
                    var businessItem = business as ILoadBusiness;
                    
                    if(business.GetType().FullName.Contains("StartBussiness"))
                    {
                        continue;
                    }
                    var rad = new RadioButton();
                    // The module is kept as DataContext so GetCheckedBusiness can map the checked
                    // button back to it.
                    rad.DataContext = business;
                    // A shared GroupName makes the buttons mutually exclusive, so at most one is
                    // checked.
                    rad.GroupName = "BusinessConfig";
                    rad.Content = businessItem.Name;
                    rad.Margin = new Thickness(5);
                    // Matching uses the full type name, the same string Save stores, so a renamed
                    // or moved class leaves nothing checked.
                    if (businessConfig != null && businessConfig.PriorityBusinness.Equals(business.GetType().FullName))
                    {
                        rad.IsChecked = true;
                    }
                    spBusinessItems.Children.Add(rad);
                }
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (MsgBox.Question(IsFitLanguageService.GetString("LNG_CustomKey2324")) == MessageBoxResult.Yes)//*是否确定更改配置，程序需要重新启动使用"
            {
                // The choice is read before the progress box starts, so the callback uses the
                // captured module and never touches the radio buttons.
                var chkBusiness = GetCheckedBusiness();
                var progressInfo = new ProgressInfo
                {
                    Title = IsFitLanguageService.GetString("LNG_CustomKey2325"), //*正在切换"
                    Message = IsFitLanguageService.GetString("LNG_CustomKey2326"),//*请等待..."
                    TotalValue = 0
                };
                ProgressBox.Show(progressInfo, (progress) =>
                {
                    try
                    {
                        // The sleeps do no work; they only pace the progress messages.
                        Thread.Sleep(500);
                        var saveConfig = new TradeBusinnessConfig();
                        var xml = new XMLProcess(IsFitXmlPath.UserXmlFilePath);
                        // With no module checked, for example after Reset, the stored entry is
                        // removed rather than saved empty.
                        if (chkBusiness == null)
                        {
                            xml.Delete(saveConfig);
                        }
                        else
                        {
                            saveConfig.PriorityBusinness = chkBusiness.GetType().FullName;
                            xml.Save(saveConfig);
                        }
                        progress.Message = IsFitLanguageService.GetString("LNG_CustomKey2327");//*已切换,正在刷新,请等待..."
                        Thread.Sleep(1000);
                        // GetWorthObjs runs only after the XML write; an exception in either step
                        // jumps to the error box and skips the reload.
                        ObjCfgManager.Instance.GetWorthObjs();
                        progress.Message = IsFitLanguageService.GetString("LNG_CustomKey2328");//*配置成功"
                        Thread.Sleep(1000);
                    }
                    catch (Exception ex)
                    {
                        MsgBox.Error(IsFitLanguageService.GetString("LNG_CustomKey2329"), ex);//*配置失败！"
                    }
                });
            }
        }

        /// <summary>
        /// 获取选中的支撑软件
        /// </summary>
        /// <returns></returns>
        ILoadBusiness GetCheckedBusiness()
        {
            foreach (var item in spBusinessItems.Children)
            {
                var rab = item as RadioButton;
                if (rab != null)
                {
                    if (rab.IsChecked.Value)
                    {
                        return rab.DataContext as ILoadBusiness;
                    }
                }
            }
            // Null means no button is checked, which Save treats as clearing the setting.
            return null;
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Nothing changes on disk until Save is confirmed.
            foreach (var item in spBusinessItems.Children)
            {
                RadioButton rad = item as RadioButton;
                if (rad != null)
                {
                    rad.IsChecked = false;
                }
            }
        }
    }
}
