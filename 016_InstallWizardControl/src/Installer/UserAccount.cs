using System;
using System.DirectoryServices.AccountManagement;

namespace InstallWizardControl
{
    /// <summary>
    /// A local machine account, created on demand with a password that never expires.
    /// </summary>
    public class UserAccount
    {
        private UserAccount(UserPrincipal userPrincipal)
        {
            UserPrincipal = userPrincipal;
        }

        public UserPrincipal UserPrincipal { get; private set; }

        /// <summary>
        /// MACHINE\user.
        /// </summary>
        public string FqName
        {
            get { return string.Format("{0}\\{1}", Environment.MachineName, UserPrincipal.SamAccountName); }
        }

        /// <summary>
        /// Finds the local account (".\user" or "user") and sets its password, or creates it.
        /// </summary>
        public static UserAccount GetOrCreate(string account, string password)
        {
            var userName = account.Substring(account.LastIndexOf('\\') + 1);
            var context = new PrincipalContext(ContextType.Machine);
            var user = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, userName);
            if (user == null)
            {
                user = new UserPrincipal(context, userName, password, true)
                {
                    PasswordNeverExpires = true,
                    UserCannotChangePassword = true
                };
            }
            else
            {
                user.SetPassword(password);
            }

            user.Save();
            return new UserAccount(user);
        }

        /// <summary>
        /// Adds domain\user to the local group unless it is already a member.
        /// </summary>
        public static void AddUserToLocalGroup(string domain, string user, string groupName)
        {
            using (var machine = new PrincipalContext(ContextType.Machine))
            using (var group = GroupPrincipal.FindByIdentity(machine, groupName))
            {
                if (group == null)
                    throw new Exception(string.Format("Local group '{0}' not found", groupName));

                var isLocal = string.IsNullOrEmpty(domain) || domain == "." || string.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
                using (var context = isLocal ? new PrincipalContext(ContextType.Machine) : new PrincipalContext(ContextType.Domain, domain))
                {
                    var member = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, user);
                    if (member == null)
                        throw new Exception(string.Format("User '{0}\\{1}' not found", domain, user));

                    if (!group.Members.Contains(member))
                    {
                        group.Members.Add(member);
                        group.Save();
                    }
                }
            }
        }
    }
}
