using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace Alrora.License
{
	public static class UnsafeNativeMethods
	{
		public enum ComputerNameFormat
		{
			ComputerNameNetBIOS,
			ComputerNameDnsHostname,
			ComputerNameDnsDomain,
			ComputerNameDnsFullyQualified,
			ComputerNamePhysicalNetBIOS,
			ComputerNamePhysicalDnsHostname,
			ComputerNamePhysicalDnsDomain,
			ComputerNamePhysicalDnsFullyQualified,
			ComputerNameLocalMachine,
			DnsHostnameAlias
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool GetComputerNameEx(ComputerNameFormat nameType, StringBuilder lpBuffer, ref int lpnSize);

		/// <summary>
		/// The machine's name in the given form; where kernel32 is absent, the NetBIOS name or, for the DNS forms, the host name.
		/// </summary>
		public static string GetComputerName(ComputerNameFormat format)
		{
			if (format == ComputerNameFormat.ComputerNameLocalMachine)
				return Environment.MachineName;
			if (format == ComputerNameFormat.DnsHostnameAlias)
				return Dns.GetHostName();
			try
			{
				int size = 256;
				var buffer = new StringBuilder(size);
				if (GetComputerNameEx(format, buffer, ref size))
					return buffer.ToString();
			}
			catch (DllNotFoundException)
			{
			}
			catch (EntryPointNotFoundException)
			{
			}
			return format >= ComputerNameFormat.ComputerNameDnsHostname && format != ComputerNameFormat.ComputerNamePhysicalNetBIOS ? Dns.GetHostName() : Environment.MachineName;
		}
	}
}
