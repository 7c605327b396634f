/*
 * Changes a password in one of two modes. Mode 0 hides the old and confirm fields and sets a new
 * password for the user held as CurrentUserInfo after only a blank check; mode 1 targets the
 * logged-in user and also requires the old password to match the stored one, the new one to differ
 * from it, and the confirmation to match. Saving asks for confirmation, calls UpdatePassword and
 * closes only when it returns no error.
 */
using System.Windows;
using IsFitComUI.Ctrl;
using IsFitBusiness.User.Mananger;
using IsFitComUI.Windows;
using IsFitCommon.Common;
namespace JalneLix.Windows
{
    /// <summary>
    /// UpdatePasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdatePasswordWindow : IsFitWindow
    {
        /// <summary>
        /// Picks the target user and which fields are shown and checked; set once by the
        /// constructor.
        /// </summary>
        private int mode;

        public UpdatePasswordWindow(int mode)
        {
            InitializeComponent();
            this.mode = mode;
            Init();
        }

        private void Init()
        {
            // Field visibility, user name and focus are set when the window has loaded; any mode
            // other than 0 shows all fields.
            this.Loaded += (sender, e) =>
            {
                if (mode == 0)
                {
                    //修改用户密码
                    this.tbkOldPassword.Visibility = Visibility.Hidden;
                    this.tbkConfirmPassword.Visibility = Visibility.Hidden;
                    this.txtOldPassword.Visibility = Visibility.Hidden;
                    this.txtConfirmPassword.Visibility = Visibility.Hidden;

                    this.tbkUserName.Text = UserInfoManager.Instance.CurrentUserInfo.userName;
                    this.txtNewPassword.Focus();
                }
                else
                {
                    this.tbkUserName.Text = UserInfoManager.Instance.LoginUserDetail.userName;
                    this.txtOldPassword.Focus();
                }
            };

            this.btnConfirm.Click += (sender, e) =>
            {
                UpdatePassword();
            };
        }

        private void UpdatePassword()
        {
            // Trim is used only for this blank test: a password of spaces is rejected, but " abc "
            // is sent with its spaces.
            if (string.IsNullOrEmpty(this.txtNewPassword.Password.Trim()))
            {
                UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2480"));
                this.txtNewPassword.Focus();
                return;
            }
            
            if (mode == 1)
            {
                //修改登录密码
                string strOldPwd = this.txtOldPassword.Password;
                // Compared exactly, letter case included, against the password held by
                // UserManager.
                if (strOldPwd != UserManager.Instance.Pswd)
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2481"));
                    return;
                }
                if (strOldPwd == this.txtNewPassword.Password)
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2482"));
                    return;
                }
                if (this.txtNewPassword.Password != this.txtConfirmPassword.Password)
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2483"));
                    return;
                }
            }
            if (MsgBox.Question(IsFitLanguageService.GetString("LNG_CustomKey2484")) == MessageBoxResult.Yes)
            {
                string userName = string.Empty;
                // The name is read again at save time from the same source the Loaded handler
                // displayed.
                if (mode == 0)
                {
                    userName = UserInfoManager.Instance.CurrentUserInfo.userName;
                }
                else
                {
                    userName = UserInfoManager.Instance.LoginUserDetail.userName;
                }
                var result = UserInfoManager.Instance.UpdatePassword(userName, this.txtNewPassword.Password);
                if (result == null)
                {
                    UIExtend.Tips(IsFitLanguageService.GetString("LNG_CustomKey2485"));
                    this.Close();
                }
                else
                {
                    MsgBox.Error(result);
                }
            }
        }
    }
}
