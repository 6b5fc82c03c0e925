/*
 * Derives from WCF's ServiceAuthorizationManager with no overrides, so base access checks apply.
 */
using System.Security;
using System.ServiceModel;

namespace Alrora.Share.ServiceInterface
{
    public class DummyWcfSecurityManager : ServiceAuthorizationManager
    {
    }
}
