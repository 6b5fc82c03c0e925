using System.ServiceModel;
using System.Diagnostics;

namespace Alrora.Core
{
    /// <summary>
    /// Every severity counts as enabled. All output goes to Debugger.Log, which is seen only with a
    /// debugger attached.
    /// </summary>
    public class NullLogger : ILog
    {
        public bool IsEnabled(EventSeverity severity)
        {
            return true;
        }

        public void Write(EventSeverity severity, string format, params object[] args)
        {
            Write(severity, 0, format, args);
        }

        public void Write(EventSeverity severity, int errorId, string format, params object[] args)
        {
            try
            {
                // errorId is passed as the Debugger.Log level and the severity name as the
                // category. A bad format is dropped instead of thrown.
                Debugger.Log(errorId, severity.ToString(), string.Format(format,args));
            }
            catch { }
        }

        /// <summary>
        /// The audit identity (user, endpoint, operation context) is dropped. Only the message is
        /// written, with id 0.
        /// </summary>
        public void Audit(string user, string endpoint, EventSeverity severity, string format, params object[] args)
        {
            Write(severity, 0, format, args);
        }

        public void Audit(OperationContext operationContext, EventSeverity severity, string format, params object[] args)
        {
            Write(severity, 0, format, args);
        }
    }

    /// <summary>
    /// Extension methods useful for SafeObservable
    /// </summary>
    public static class SafeObservableExtensions
    {
        /// <summary>
        /// Adds a range of items to a SafeObservable collection
        /// </summary>
        public static void AddRange<T>(this SafeObservable<T> collection, System.Collections.Generic.IEnumerable<T> items)
        {
            // A null items throws NullReferenceException. Items are added in enumeration order,
            // and those added before a failing Add stay in the collection.
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>
        /// Allows you to add an item to an observable collection and have it return
        /// the added value as a result. Allows for chaining
        /// </summary>
        public static T AddWithReturn<T>(this SafeObservable<T> collection, T item)
        {
            collection.Add(item);
            // Returns the same item passed in, so a caller can write var x =
            // list.AddWithReturn(new T()).
            return item;
        }

        /// <summary>
        /// Updates in place each member that matches one of the given items. Members without a
        /// match are left as they are, and items without a match are not added.
        /// </summary>
        public static void UpdateItems<TU, TI>(this System.Collections.Generic.IEnumerable<TU> collection, System.Collections.Generic.IEnumerable<TI> items, System.Func<TU, TI, bool> match, System.Action<TU, TI> update)
        {
            foreach (var item in items)
                foreach (var member in collection)
                    if (match(member, item))
                    {
                        update(member, item);
                        break;
                    }
        }
    }

}
