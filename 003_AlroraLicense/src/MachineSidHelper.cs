/*
 * Finds a security identifier for the local machine, which LicenseValidator.GenerateHardwareKey
 * hashes into the hardware key. GetLocalMachineSid first asks Windows, through advapi32
 * LookupAccountName, for the SID of an account named after the machine, and returns it when it is
 * not empty. Its later branches look up named local accounts and the current user, taking the
 * domain part of their SIDs. Both GetMachineSid helpers catch lookup failures and return an empty
 * string instead.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace Alrora.License
{
	internal static class MachineSidHelper
	{
		private class Win32API
		{
			[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
			private static extern bool LookupAccountName(
				string machineName,
				string accountName,
				byte[] sid,
				ref int sidLen,
				StringBuilder domainName,
				ref int domainNameLen,
				out SID_NAME_USE peUse);
				
			/// <summary>
			/// Uses 1024-byte and 1024-character buffers and builds the SID from the start of the
			/// buffer. On failure it throws Win32Exception with the error code that SetLastError =
			/// true keeps available.
			/// </summary>
			public static SecurityIdentifier LookupAccountName(string systemName, string accountName, out string refDomain, out SID_NAME_USE use)
			{
				int sidLength = 1024;
				int domainNameLength = 1024;
				byte[] sid = new byte[sidLength];
				StringBuilder domainName = new StringBuilder(domainNameLength);
				if (LookupAccountName(systemName, accountName, sid, ref sidLength, domainName, ref domainNameLength, out use))
				{
					refDomain = domainName.ToString();
					return new SecurityIdentifier(sid, 0);
				}
				
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
		}
		
		/// <summary>
		/// Values start at 1 and rise by one, following the Windows order; the lookup reports the
		/// account kind through this type.
		/// </summary>
		public enum SID_NAME_USE
		{
			SidTypeUser = 1,
			SidTypeGroup,
			SidTypeDomain,
			SidTypeAlias,
			SidTypeWellKnownGroup,
			SidTypeDeletedAccount,
			SidTypeInvalid,
			SidTypeUnknown,
			SidTypeComputer
		}
		
		internal static string GetLocalMachineSid()
		{
			string machineSid = MachineSidHelper.GetMachineSid();
			if (!string.IsNullOrEmpty(machineSid))
			{
				return machineSid;
			}
			MachineSidHelper.GetMachineSid(Environment.MachineName);
			if (!string.IsNullOrEmpty("Administrator"))
			{
				return machineSid;
			}
			
			machineSid = MachineSidHelper.GetMachineSid("Guest");
			if (!string.IsNullOrEmpty(machineSid))
			{
				return machineSid;
			}
			
			machineSid = MachineSidHelper.GetMachineSid("__eldetor_user__");
			if (!string.IsNullOrEmpty(machineSid))
			{
				return machineSid;
			}
			
			machineSid = MachineSidHelper.GetMachineSid("__cxne_user__");
			if (!string.IsNullOrEmpty(machineSid))
			{
				return machineSid;
			}
			
			WindowsIdentity current = WindowsIdentity.GetCurrent();
			if (current != null)
			{
				return MachineSidHelper.GetMachineSid(current.Name);
			}
			
			return string.Empty;
		}

		/// <summary>
		/// Looks up the machine's own name as an account on that machine and returns the full SID
		/// string. Any exception gives an empty string.
		/// </summary>
		private static string GetMachineSid()
		{
			string result = string.Empty;
			try
			{
				SID_NAME_USE use;
				string refDomain;
				SecurityIdentifier securityIdentifier = Win32API.LookupAccountName(Environment.MachineName, Environment.MachineName, out refDomain, out use);
				result = securityIdentifier.ToString();
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Builds "MACHINE\account" and translates it to a SID, returning only its
		/// AccountDomainSid. That is the SID without the final relative id, so accounts on the same
		/// machine share it. If AccountDomainSid is null, ToString throws and the catch returns
		/// empty.
		/// </summary>
		private static string GetMachineSid(string accountName)
		{
			string result = string.Empty;
			string arg = string.Format("{0}\\{1}", Environment.MachineName, accountName);
			try
			{
				NTAccount nTAccount = new NTAccount(arg);
				SecurityIdentifier securityIdentifier = (SecurityIdentifier)nTAccount.Translate(typeof(SecurityIdentifier));
				return securityIdentifier.AccountDomainSid.ToString();
			}
			catch (Exception)
			{
			}
			return result;
		}
	}
}
