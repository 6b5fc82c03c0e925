/*
 * WCF authorization manager whose access check grants every operation; it holds a logger obtained
 * in its static constructor.
 */
using Alrora.Core;
using System.ServiceModel;
using Alrora.Share.Logger;

namespace Alrora.WcfService
{
	public class WcfProxySecurityManager : ServiceAuthorizationManager
	{
		private static readonly ILogger _logger;

		static WcfProxySecurityManager()
		{
			_logger = LogManager.GetLogger("WcfService");
		}

		protected override bool CheckAccessCore(OperationContext operationContext)
		{
			return true;
		}
	}
}
