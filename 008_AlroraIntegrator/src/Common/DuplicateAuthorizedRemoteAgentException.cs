/*
 * Exception that passes its message to Exception and adds no other state.
 */
using System;

namespace Alrora.Integrator.Common
{
    public class DuplicateAuthorizedRemoteAgentException : Exception
    {
        public DuplicateAuthorizedRemoteAgentException(string message)
            : base(message)
        {
        }
    }
}
