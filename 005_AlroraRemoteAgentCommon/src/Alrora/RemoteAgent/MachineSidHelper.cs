/*
 * Produces a string identifying the local machine by its security identifier, trying several
 * Windows lookups in turn and falling back to an empty string. The parameterless GetMachineSid
 * first resolves the computer name as an account, then the Administrator and Guest accounts with
 * their last component cut off by StripEnding, and finally reads the SID of the first child of the
 * computer's WinNT directory entry. Account lookups go through a P/Invoke wrapper that throws, and
 * TryGetMachineSid turns those throws into empty strings so the chain can move on.
 */
using System;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace Alrora.RemoteAgent
{
	public static class MachineSidHelper
	{
		public static string GetMachineSid()
		{
			string sid = GetComputerSid();
			// Now try and get the sid via LookupAccount
			sid = TryGetMachineSid(null, Environment.MachineName);
			if (!String.IsNullOrEmpty(sid))
			{
				return sid;
			}
			sid = StripEnding(TryGetMachineSid(null, "Administrator"));
			if (!String.IsNullOrEmpty(sid))
			{
				return sid;
			}

			sid = StripEnding(TryGetMachineSid(null, "Guest"));
			if (!String.IsNullOrEmpty(sid))
			{
				return sid;
			}

			sid = GetComputerSidUsingDirectory();
			// Returns empty rather than null when every source fails.
			return sid ?? string.Empty;
		}

		/// <summary>
		/// Throws on any lookup failure rather than returning empty.
		/// </summary>
		public static string GetMachineSid(string systemName, string accountName)
		{
			String sid = String.Empty;

			try
			{
				string refDomain;
				SID_NAME_USE use;
				SecurityIdentifier identifier = Win32API.LookupAccountName(systemName, accountName, out refDomain, out use);
				sid = identifier.ToString();
			}
			catch (Exception exc)
			{

				throw new System.Exception("Can not get the Machine Identifier using 'LookupAccountName' " + exc.Message);
			}

			return sid;
		}

		private static string TryGetMachineSid(string systemName, string accountName)
		{
			try
			{
				// Any exception, including the Win32Exception raised by the wrapper, becomes an
				// empty string, which StripEnding leaves unchanged because it has no dash.
				return GetMachineSid(systemName, accountName);
			}
			catch (Exception)
			{
				return String.Empty;
			}
		}

		public static string GetComputerSid()
		{
			try
			{
				DirectoryEntry machine = new DirectoryEntry(String.Format("WinNT://{0},Computer", Environment.MachineName));
				DirectoryEntry first = machine.Children.Cast<DirectoryEntry>().First();
				SecurityIdentifier sid = new SecurityIdentifier((byte[])first.InvokeGet("objectSID"), 0).AccountDomainSid;
				return sid.AccountDomainSid.ToString();
			}
			catch (Exception)
			{
				return String.Empty;
			}
		}

		public static string GetComputerSidUsingDirectory()
		{
			try
			{
				DirectoryEntry machine = new DirectoryEntry(String.Format("WinNT://{0},Computer", Environment.MachineName));
				DirectoryEntry first = machine.Children.Cast<DirectoryEntry>().First();
				// AccountDomainSid drops the account's relative identifier, leaving the domain
				// part of the SID; if it is null, the resulting exception is caught and empty is
				// returned.
				SecurityIdentifier sid = new SecurityIdentifier((byte[])first.InvokeGet("objectSID"), 0);
				return sid.AccountDomainSid.Value;
			}
			catch
			{
				return String.Empty;
			}
		}

		/// <summary>
		/// Retrieves the domain SID for a given user account
		/// </summary>
		/// <param name="account">Users Name</param>
		/// <returns>The domain SID as string</returns>
		public static String GetSid(String account)
		{
			String sid = String.Empty;
			try
			{
				NTAccount ntAccount = new NTAccount(account);
				SecurityIdentifier identifier = (SecurityIdentifier)ntAccount.Translate(typeof(SecurityIdentifier));
				sid = identifier.AccountDomainSid.ToString();
			}
			catch (Exception)
			{

				throw new Exception(String.Format("Can not get the Machine Identifier using '{0}'", account));
			}

			return sid;
		}

		public static string StripEnding(string item)
		{
			// Cuts at the last dash: "A-B-C" gives "A-B", and a string with no dash, including an
			// empty one, is returned as is; a null argument throws.
			var index = item.LastIndexOf('-');
			if (index >= 0)
			{
				return item.Substring(0, index);
			}
			else
			{
				return item;
			}
		}

		#region Disable warning for rule: Platform Interop Class should not be visible.
#pragma warning disable 1591,649,169

		private class Win32API
		{
			#region External API Declaration

			//http://msdn.microsoft.com/en-us/library/aa379159.aspx
			[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
			extern static bool LookupAccountName
			(
				String machineName,
				String accountName,
				Byte[] sid,
				ref Int32 sidLen,
				StringBuilder domainName,
				ref Int32 domainNameLen,
				out SID_NAME_USE peUse
			);

			public static SecurityIdentifier LookupAccountName(string systemName, string accountName, out string refDomain, out SID_NAME_USE use)
			{
				// Both buffers start at 1024; a call that needs more fails and surfaces as a
				// Win32Exception carrying the last error code rather than being retried.
				int sidSize = 1024;
				int domainNameLength = 1024;
				byte[] buffer = new byte[sidSize];
				StringBuilder domainNameBuilder = new StringBuilder(domainNameLength);

				if (LookupAccountName(systemName, accountName, buffer, ref sidSize, domainNameBuilder, ref domainNameLength, out use))
				{
					refDomain = domainNameBuilder.ToString();
					return new SecurityIdentifier(buffer, 0);
				}

				throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
			}

			#endregion
		}
#pragma warning restore 0649
		#region Nested Type: SID_NAME_USE
		/// <summary>
		/// Mirrors the Win32 account type enumeration, numbered from 1 so that values passed back
		/// by LookupAccountName map directly.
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
		#endregion
		#endregion
	}
}
