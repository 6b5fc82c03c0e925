/*
 * Base class whose audit, start and stop hooks do nothing unless overridden.
 */
namespace Alrora.Core
{
    public class BaseCustomAuditing
    {
        public virtual void OnAudit(AuditEventArgs arg) { }
        public virtual void Start() { }
        public virtual void Stop() { }
    }
}
