/*
 * A condition check for add-in entries. It grants access only when a user is logged in and the
 * entry has a "class" or an "id" property; every other case returns false.
 */
using ICSharpCode.Core;
using IsFitBusiness.User.Mananger;

namespace JalneLix
{
    public class PluginPermissionControl : IConditionPermission
    {
        public bool HasPermission(Codon codon)
        {
            if (UserManager.Instance.IsLoginSucc)
            {
                if (codon.Properties.Contains("class"))
                {
                    return true;
                }
                else if (codon.Properties.Contains("id"))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
