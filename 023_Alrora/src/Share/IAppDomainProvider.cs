/*
 * Supplies an AppDomain for a given name; the lookup rules rest with implementers.
 */
using System;

namespace Alrora.Share
{
	public interface IAppDomainProvider
	{
		AppDomain GetAppDomain(string name);
	}
}
