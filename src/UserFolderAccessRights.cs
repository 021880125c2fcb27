using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace MSI_AdminTool
{
    /// <summary>
    /// Tells whether the current Windows user may write to a folder, from the folder's access rules.
    /// </summary>
    public class UserFolderAccessRights
    {
        private string _path;

        // true: only the rules set on the folder itself count; false: inherited rules count too.
        private bool _explicitRulesOnly;

        public UserFolderAccessRights(string path, bool explicitRulesOnly)
        {
            _path = path;
            _explicitRulesOnly = explicitRulesOnly;
        }

        /// <summary>
        /// True when a rule for the user or one of its groups allows writing and none denies it.
        /// </summary>
        public bool canWrite()
        {
            WindowsIdentity user = WindowsIdentity.GetCurrent();
            bool allowed = false;

            foreach (FileSystemAccessRule rule in new DirectoryInfo(_path).GetAccessControl().GetAccessRules(true, !_explicitRulesOnly, typeof(SecurityIdentifier)))
            {
                if (!rule.IdentityReference.Equals(user.User) && !user.Groups.Contains(rule.IdentityReference))
                {
                    continue;
                }

                if ((rule.FileSystemRights & FileSystemRights.WriteData) == 0)
                {
                    continue;
                }

                if (rule.AccessControlType == AccessControlType.Deny)
                {
                    return false;
                }

                allowed = true;
            }

            return allowed;
        }
    }
}
