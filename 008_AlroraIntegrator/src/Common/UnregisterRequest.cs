/*
 * Empty data contract requesting unregistration; it carries no fields.
 */
using System.Runtime.Serialization;

namespace Alrora.Integrator.Common
{
    [DataContract]
    public class UnregisterRequest
    {
    }
}
