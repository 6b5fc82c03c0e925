/*
 * Extension methods that pull caller details from a WCF OperationContext: the user's account name
 * and the remote IP address. Both return an empty string instead of throwing.
 */
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Alrora.Share
{
    public static class ServiceModelExtensions
    {
        /// <summary>
        /// Tries the given context's primary identity first, then ServiceSecurityContext.Current,
        /// and finally the Windows identity of the running process.
        /// </summary>
        public static string GetUser(this OperationContext operationContext)
        {
            // In a service host context, will return the client's account via the ServiceSecurityContext 
            try
            {
                if (operationContext != null && operationContext.ServiceSecurityContext != null && operationContext.ServiceSecurityContext.PrimaryIdentity != null)
                {
                    return operationContext.ServiceSecurityContext.PrimaryIdentity.Name;
                }

                ServiceSecurityContext securityContext = ServiceSecurityContext.Current;
                if (securityContext != null && securityContext.PrimaryIdentity != null)
                {
                    return securityContext.PrimaryIdentity.Name;
                }
                else
                {
                    var principal = WindowsIdentity.GetCurrent();
                    // Falls back to the anonymous Windows identity so that a name is still
                    // returned.
                    if (principal == null)
                        principal = WindowsIdentity.GetAnonymous();
                    return principal.Name;
                }
            }
            catch
            {
                // Any exception along the way yields an empty string rather than an error.
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the address from the RemoteEndpointMessageProperty that WCF attaches to incoming
        /// messages; it returns an empty string for a null context, a missing property or an
        /// exception.
        /// </summary>
        public static string GetIpAddress(this OperationContext operationContext)
        {
            try
            {
                if (operationContext != null)
                {
                    if (operationContext.IncomingMessageHeaders != null
                        && operationContext.IncomingMessageProperties.ContainsKey(RemoteEndpointMessageProperty.Name))
                    {
                        return ((RemoteEndpointMessageProperty)operationContext.IncomingMessageProperties[RemoteEndpointMessageProperty.Name]).Address;
                    }
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
