/*
 * Adds or edits one company. The form is bound to a copy of the company, so a cancelled edit leaves
 * the caller's object as it was. A blank name is refused with a tip; Add creates the company and
 * Edit updates it through UserInfoManager, and after a save without error the saved values are
 * copied into the object that was passed in and the dialog returns true.
 */
using IsFitBusiness.User.jsObj;
using IsFitBusiness.User.Mananger;
using IsFitCommon.Common;
using IsFitComUI.Ctrl;
using IsFitComUI.Windows;
using IsFitDomain.Const;
using ISFIT.Common;
using System.Windows;

namespace JalneLix.Windows.Company
{
    /// <summary>
    /// CompanyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CompanyWindow : IsFitWindow
    {
        EnumDef.Mode mode;

        /// <summary>
        /// The company passed in; null when adding.
        /// </summary>
        JsCompanyInfo sourceCompany;

        JsCompanyInfo company;

        public CompanyWindow(EnumDef.Mode mode, JsCompanyInfo company)
        {
            InitializeComponent();
            this.mode = mode;
            this.sourceCompany = company;
            this.company = company == null ? new JsCompanyInfo() : SerializableObject.Clone(company);
            Title = IsFitLanguageService.GetString(mode == EnumDef.Mode.Add ? "LNG_AddCompany" : "LNG_EditCompany");
            this.DataContext = this.company;
            this.Loaded += (sender, e) => txtCompanyName.Focus();
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(company.companyName))
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CompanyNameCannotEmpty"));
                txtCompanyName.Focus();
                return;
            }
            var err = mode == EnumDef.Mode.Add ? UserInfoManager.Instance.AddCompany(company) : UserInfoManager.Instance.EditCompany(company);
            if (err != null)
            {
                MsgBox.Error(err);
                return;
            }
            if (sourceCompany != null)
            {
                CommonFunction.CopyPropertyValue(company, sourceCompany);
            }
            DialogResult = true;
        }
    }
}
