namespace Alrora.Share.ServiceInterface {
  using System.IdentityModel.Policy;
  using System.ServiceModel;

  /// <summary>
  /// Provides a point for plugging in logic for performing access checks at the service API operation level
  /// 
  /// The WCF framework provides an extension point to allow an application to hook into the authorization logic
  /// - this can be used for both simple role checks or more complex schemes such as PUP
  /// 
  /// To plug in custom authorization logic, a class THAT EXTENDS ServiceAuthorisationManager is added to the project
  /// 
  /// (This is obviously only done once for the project so is part of the standard components here)
  /// </summary>
  public class WcfSecurityManager : ServiceAuthorizationManager {

    /// <summary>
    /// The base class supplies all checks, so with no overrides every operation is allowed or
    /// denied exactly as ServiceAuthorizationManager decides. Overriding CheckAccessCore is where
    /// custom rules go.
    /// </summary>
    public WcfSecurityManager() {
    }
  }
}
