using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;

namespace Alrora.WcfService
{
	public class WcfSecurityManager : ServiceAuthorizationManager
	{
		#region Private Fields

		private static readonly ILogger _logger;
		private static readonly List<string> _allowedGroups;
		private static readonly List<string> _allowedUsers;
		private static DateTime _timeOfLastCacheCheck;

		// Use a thread-safe dictionary in case multiple web service calls happen at once
		private static readonly ConcurrentDictionary<string, string> _userCache;

		#endregion

		#region Constructor

		static WcfSecurityManager()
		{
			_logger = LogManager.GetLogger(nameof(LogDesignation.All));
			_allowedGroups = new List<string>();
			_allowedUsers = new List<string>();
			_userCache = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			try
			{
				var defaultDomain = Environment.MachineName;
				var installConfig = Initializer.GetInstance<InstallConfiguration>();

				var groups = new[] { ',', ';' };
				var groupList = installConfig.AlroraManagementGroupAccounts.Split(groups, StringSplitOptions.RemoveEmptyEntries);
				foreach (var group in groupList)
				{
					var trimmedGroup = group.Trim();
					if (!string.IsNullOrEmpty(trimmedGroup))
					{
						_allowedGroups.Add(trimmedGroup);
					}
				}
				var users = installConfig.AlroraManagementUserAccounts.Split(groups, StringSplitOptions.RemoveEmptyEntries);
				foreach (var user in users)
				{
					var trimmedUser = user.Trim();
					if (string.IsNullOrEmpty(trimmedUser))
					{
						continue;
					}

					if (trimmedUser.StartsWith(@".\"))
					{
						trimmedUser = defaultDomain + trimmedUser.Substring(1);
					}
					else if (user.IndexOf('\\') < 0)
					{
						trimmedUser = defaultDomain + @"\" + trimmedUser;
					}

					_allowedUsers.Add(trimmedUser);
				}
			}
			catch (Exception ex)
			{
				_logger.ErrorFormat(5097, "Error loading settings from install.xml: {0}", ex);
			}
		}

		#endregion

		#region Private Methods

		private static bool UserExists(string username)
		{
			try
			{
				using (var entry = new DirectoryEntry("LDAP://localhost"))
				{
					return entry.Invoke("GetObject", string.Format("WinNT://{0}", username).Replace(@"\", "/")) != null;
				}
			}
			catch (Exception ex)
			{
				_logger.ErrorFormat(5766, "Could not get the directory entry for username: {0}", ex);
				return false;
			}
		}

		#endregion

		/// <summary>
		/// Validates that a user has admin rights or belongs to the "Alrora Management" group before authorizing.
		/// </summary>
		protected override bool CheckAccessCore(OperationContext operationContext)
		{
// ReSharper disable once ConvertIfStatementToReturnStatement
			if (operationContext.ServiceSecurityContext.IsAnonymous)
			{
				_logger.Trace("Anonymous user rejected");
				return false;
			}

			// Allow the retrieval of the WSDL if we've made it this far.
			if (operationContext.IncomingMessageHeaders.Action.EndsWith("/wsdl/retrieval"))
			{
				_logger.Trace("WSDL generation request accepted");
				return true;
			}

			// User must be specified via Windows authentication.
			var windowsIdentity = operationContext.ServiceSecurityContext.WindowsIdentity;
			var windowsPrincipal = new WindowsPrincipal(windowsIdentity);
			if (!windowsIdentity.IsAuthenticated)
			{
				throw new SecurityTokenValidationException("User must be specified via Windows authentication");
			}

			// Check for user in allowed user list
			if (_allowedUsers.Any(user => string.Compare(windowsIdentity.Name, user, StringComparison.OrdinalIgnoreCase) == 0))
			{
				_logger.Trace("Allowed user accepted");
				return true;
			}

			// Check for user in allowed group
			if (_allowedGroups.Any(windowsPrincipal.IsInRole))
			{
				_logger.Trace("User is a member of allowed group");
				return true;
			}

			// Clear the cache if it's been a while since we did check
			var now = DateTime.UtcNow;
			if (Math.Abs(now.Subtract(_timeOfLastCacheCheck).TotalMinutes) > 5)
			{
				_userCache.Clear();
				_timeOfLastCacheCheck = now;
			}

			// Check the cache: have we checked this user before?
			if (_userCache.ContainsKey(windowsIdentity.Name))
			{
				_logger.Trace("Rejected cached user");
				return false;
			}

			// User doesn't exist and isn't validated: error
// ReSharper disable once InvertIf
			if (!UserExists(windowsIdentity.Name))
			{
				throw new FaultException("User validation failed");
			}

			// Add to the cache and then return
			_logger.Trace("Rejected newly checked user");
			_userCache.TryAdd(windowsIdentity.Name, null);
			return false;

		}
	}
}
