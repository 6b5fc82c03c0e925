/*
 * Keeps a static record of the process's primary AppDomain and passes it on to each domain created
 * through this manager. Static fields belong to each AppDomain separately, so a new domain does
 * not see the parent's value until CreateDomain writes it through the new domain's manager.
 * Initialize marks the calling domain as primary. It returns null when the runtime is not using
 * this manager.
 */
using System;
using System.Security.Policy;

namespace Alrora.Share
{
	public class CustomAppDomainManager : AppDomainManager
	{
		private static AppDomain _primaryDomain;

		public static AppDomain PrimaryDomain
		{
			get { return _primaryDomain; }
		}

		private void SetPrimaryDomain(AppDomain domain)
		{
			_primaryDomain = domain;
		}

		private void SetPrimaryDomain()
		{
			_primaryDomain = AppDomain.CurrentDomain;
		}

		public static bool IsPrimaryDomain
		{
			// True only in the domain that Initialize or a parent's CreateDomain recorded as
			// primary.
			get { return _primaryDomain == AppDomain.CurrentDomain; }
		}

		public static AppDomain Initialize()
		{
			var customAppDomainManager = AppDomain.CurrentDomain.DomainManager as CustomAppDomainManager;

			if (customAppDomainManager == null)
			{
				return null;
			}

			var currentDomain = AppDomain.CurrentDomain;
			var domain = currentDomain;
			((CustomAppDomainManager)domain.DomainManager).SetPrimaryDomain();
			_primaryDomain = domain;

			return domain;
		}

		public override AppDomain CreateDomain(string friendlyName, Evidence securityInfo, AppDomainSetup appDomainInfo)
		{
			// A null setup is replaced with an empty one before the base creates the domain.
			appDomainInfo = appDomainInfo ?? new AppDomainSetup();
			var newDomain = base.CreateDomain(friendlyName, securityInfo, appDomainInfo);
            var domain = newDomain;
            ((CustomAppDomainManager)domain.DomainManager).SetPrimaryDomain(_primaryDomain);
            // Builds an AssemblyResolverFactory inside the new domain, after the primary domain
            // has been handed to it.
            domain.CreateInstanceAndUnwrap<AssemblyResolverFactory>();
            return domain;
		}
	}
}
