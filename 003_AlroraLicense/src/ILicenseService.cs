/*
 * WCF service contract for obtaining trial or password-based licenses, reporting usage and sending
 * logs keyed by hardware id.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Alrora.License
{
	[ServiceContract]
	public interface ILicenseService
	{
		[OperationContract]
		LicenseInformation RequestTrialLicense(LicenseRequest licenseInfo);

		[OperationContract]
		LicenseInformation RequestLicense(string password, LicenseRequest licenseInfo);

		/// <summary>
		/// The license is passed by ref, so the service can send back an updated copy in the same
		/// call.
		/// </summary>
		[OperationContract]
		void ReportUsage(ref LicenseInformation licenseInfo, List<UsageInfo> usageInfo);
		
		[OperationContract]
		void Log(Guid hardwareId, List<LogInfo> usageInfo);
	}


}
