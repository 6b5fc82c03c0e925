using System.Threading.Tasks;

namespace Alrora.Share
{
    /// <summary>
    /// Contract for invoking a remote device service by method name, with parameters passed
    /// positionally as an object array.
    /// </summary>
    public interface IDeviceProxyFactory
    {
        /// <summary>
        /// This method will be invoked by generated code and is intended to be avoided by calling 
        /// generated methods, however this can be called to call service method manually.
        /// </summary>
        object InvokeMethod(string methodName, object[] parameters);
        /// <summary>
        /// Async counterpart of InvokeMethod; the result comes back untyped, so callers cast it.
        /// </summary>
        Task<object> InvokeAsyncMethod(string methodName, object[] parameters);
    }
}
