/*
 * Company list page with a paged grid filtered by name, contact and phone, plus add, edit and
 * delete. Init hooks two callbacks into the grid: GetSearchCondition builds a JsCompanyCondition
 * from the text boxes and the page info, and SearchData runs that condition through
 * UserInfoManager and reports the total count. Search, a confirmed add and a successful delete all
 * reload through the grid's LoadData. Add and delete are hidden for anyone who is not a super
 * administrator.
 */
using System;
using IsFitComUI.Ctrl;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using IsFitBusiness.User.Mananger;
using IsFitCommon.Common;
using IsFitComUI.Windows;
using IsFitComUI.Helper;
using JalneLix.Windows.Company;
using IsFitDomain.Const;
using IsFitBusiness.User.jsObj;
using System.Collections;


namespace JalneLix.Ctrl.Company
{
    /// <summary>
    /// CompanyView.xaml 的交互逻辑
    /// </summary>
    public partial class CompanyView : UserControl
    {
        public CompanyView()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// 数据初始化
        /// </summary>
        private void Init()
        {
            // Both callbacks are set before the first LoadData call, so they are in place when it
            // runs.
            this.dgCompany.OnPageCondition = GetSearchCondition;
            this.dgCompany.OnPageLoadData = SearchData;
            EnablePermissionControl();
            this.dgCompany.LoadData();
        }

        /// <summary>
        /// 权限及用户类型处理
        /// </summary>
        private void EnablePermissionControl()
        {
            PermissionManager.Instance.PermissionControl(typeof(JalneLix.CompanyViewMenuCommand).FullName, btnAdd, btnEdit, btnDelete, btnSearch);
            // This runs after PermissionControl, so whatever that set, add and delete end up
            // collapsed for users who are not super administrators.
            if (!UserInfoManager.Instance.IsSuperAdmin)
            {
                //非超级管理员不能添加与删除
                btnAdd.Visibility = Visibility.Collapsed;
                btnDelete.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var win = new CompanyWindow(EnumDef.Mode.Add, null);
            // The grid reloads only when the dialog returns true; a cancelled dialog leaves the
            // current page as it is.
            if (win.ShowDialogExt(true) == true)
            {
                this.dgCompany.LoadData();
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            var company = GetCurrentCompany();
            if (company == null)
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2316"));
                return;
            }
            var win = new CompanyWindow(EnumDef.Mode.Edit, company);
            win.ShowDialogExt(true);
        }

        /// <summary>
        /// 删除公司
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var company = GetCurrentCompany();
            if (company == null)
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2317"));
                return;
            }
            // A company is deleted only after three gates: something is selected, no user groups
            // are found and the user answers Yes to the confirmation.
            if (IsCompanyHasGroup(company))
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2318"));
                return;
            }
            if (MsgBox.Question(IsFitLanguageService.GetString("LNG_CustomKey2319")) == MessageBoxResult.Yes)
            {
                var err = UserInfoManager.Instance.DeleteCompany(company.id);
                // A non-null return from DeleteCompany counts as failure. Its ErrMessage is
                // appended to the localised prefix, and the reload is skipped.
                if (err != null)
                {
                    MsgBox.Error(IsFitLanguageService.GetString("LNG_CustomKey2320") + err.ErrMessage);
                    return;
                }
                this.dgCompany.LoadData();
            }
        }

        /// <summary>
        /// 双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgCompany_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The edit opens only when VisualDependency reports a DataGridRow for the clicked
            // element. It passes null sender and args, which btnEdit_Click never reads.
            if (VisualDependency.IsDependencyHasParent<DataGridRow>(e.OriginalSource as DependencyObject))
            {
                btnEdit_Click(null, null);
            }
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            this.dgCompany.LoadData();
        }

        /// <summary>
        /// 重置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Reset only clears the filter boxes; the grid keeps its rows until the next search.
            txtCompanyName.Clear();
            txtContractName.Clear();
            txtPhone.Clear();
        }

        /// <summary>
        /// 获取user control 的变量
        /// </summary>
        /// <returns></returns>
        JsCompanyInfo GetCurrentCompany()
        {
            // Returns null when nothing is selected or the item is not a JsCompanyInfo; edit and
            // delete both check for that.
            return dgCompany.SelectedItem as JsCompanyInfo;
        }

        /// <summary>
        /// 根据条件查询数据
        /// </summary>
        /// <param name="pageInfo"></param>
        /// <returns></returns>
        IEnumerable SearchData(DataPageInfo pageInfo)
        {
            try
            {
                // The cast expects the JsCompanyCondition stored by GetSearchCondition; any other
                // type throws, and the catch below shows it as an error box.
                var result = UserInfoManager.Instance.QueryCompanies((JsCompanyCondition)pageInfo.QueryCondition);
                if (result.Error == null)
                {
                    var pageResult = result.Result as IsFitDomain.Common.PageQueryResult<JsCompanyInfo>;
                    if (pageResult != null)
                    {
                        // TotalNum gets the overall match count while only the current page's rows
                        // are returned. For example, 53 matches at a page size of 20 return at
                        // most 20 rows with TotalNum set to 53.
                        pageInfo.TotalNum = pageResult.maxCount;
                        return pageResult.data;
                    }
                    return null;
                }
                // On a query error the total is zeroed before the message box, and the method then
                // returns null.
                pageInfo.TotalNum = 0;
                MsgBox.Error(IsFitLanguageService.GetString("LNG_CustomKey2321") + result.Error.ErrMessage);
            }
            catch (Exception ex)
            {
                MsgBox.Error(IsFitLanguageService.GetString("LNG_CustomKey2322"), ex);
            }
            return null;
        }

        /// <summary>
        /// 获取搜索条件
        /// </summary>
        /// <param name="pageInfo"></param>
        /// <returns></returns>
        bool GetSearchCondition(DataPageInfo pageInfo)
        {
            var condition = new JsCompanyCondition();
            // The company id comes from the logged-in user's details, not from the filter boxes.
            condition.CompanyId = UserInfoManager.Instance.LoginUserDetail.companyId;
            // The boxes are read through Dispatcher.Invoke, which runs the read on the control's
            // UI thread, so this still works if the grid calls it from another thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                condition.CompanyName = txtCompanyName.Text.Trim();
                condition.ContractPersoon = txtContractName.Text.Trim();
                condition.Phone = txtPhone.Text.Trim();
            }));
            condition.PageSize = pageInfo.PageSize;
            condition.PageNo = pageInfo.CurrentPage;
            pageInfo.QueryCondition = condition;
            return true;
        }

        /// <summary>
        /// 公司是否有用户分组
        /// </summary>
        /// <param name="company"></param>
        /// <returns></returns>
        bool IsCompanyHasGroup(JsCompanyInfo company)
        {
            var groups = UserGroupManager.Instance.LoadGroups("0");
            if (groups.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
}
