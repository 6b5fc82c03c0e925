using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alrora.Core {
    /// <summary>
    /// Provides a base implementation for <see cref="INotifyPropertyChanged"/>.
    /// </summary>
    /// <remarks>
    /// Use it for viewmodels, models, or any type that needs to notify about its properties' changes.
    ///
    /// <para>
    /// It uses [CallerMemberName] attribute to minimize typos and errors when using <c>RaisePropertyChanged</c>
    /// methods.
    /// </para>
    /// </remarks>
    [DataContract(IsReference = true)]
    [Serializable]
    public abstract class NotifyBase : INotifyPropertyChanged {
        /// <summary>
        /// This cache is static, so it is shared by all subclasses and instances and keyed only by
        /// property name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, EldetorPropertyChangedEventArgs> eventArgCache =
            new ConcurrentDictionary<string, EldetorPropertyChangedEventArgs>();

        private const string ERROR_MSG = "{0} is not a public property of {1}";

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public static EldetorPropertyChangedEventArgs GetPropertyChangedEventArgs (string propertyName) {
            // Null or empty names are never cached, and each call gets a new instance.
            if (string.IsNullOrEmpty(propertyName))
                return new EldetorPropertyChangedEventArgs(string.Empty, false);

            EldetorPropertyChangedEventArgs args;
            // If another thread adds the same name first, TryAdd fails. This call then returns its
            // own instance, and the cache keeps the first one.
            if (!eventArgCache.TryGetValue(propertyName, out args))
                eventArgCache.TryAdd(propertyName, args = new EldetorPropertyChangedEventArgs(propertyName, true));
            return args;
        }

        protected virtual void AfterPropertyChanged (string propertyName) {
            // virtual method for any children
        }

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = "") {
            RaisePropertyChanged(propertyName, true, true);
        }

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        public void RaisePropertyChanged(bool triggersDirty, [CallerMemberName] string propertyName = "") {
            RaisePropertyChanged(propertyName, true, triggersDirty);
        }

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        public void RaisePropertyChanged(string propertyName, bool ignorePropertyExistsCheck, bool makesChannelDirty) {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot leave a null delegate.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null) {
                var e = GetPropertyChangedEventArgs(propertyName);
                // The cached instance is shared by every raise of this name and is not changed; a
                // raise with another flag gets its own instance.
                if (e.MakesChannelDirty != makesChannelDirty)
                    e = new EldetorPropertyChangedEventArgs(e.PropertyName, makesChannelDirty);
                handler(this, e);
            }

            // This runs even when nobody is subscribed.
            AfterPropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        /// <param name="ignorePropertyExistsCheck">
        /// Used so that you can use RaisePropertyChanged inside of a DataContract
        /// and not have the raised event skipped in a Release build</param>
        public void RaisePropertyChanged(string propertyName, bool ignorePropertyExistsCheck) {
            RaisePropertyChanged(propertyName, ignorePropertyExistsCheck, true);
        }

        /// <summary>
        /// Raises PropertyChanged for the property the expression reads, e.g.
        /// RaisePropertyChanged(() => Name).
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property) {
            var body = property.Body as UnaryExpression;
            var member = (MemberExpression)(body != null ? body.Operand : property.Body);
            RaisePropertyChanged(member.Member.Name);
        }

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="e"></param>
        protected void RaisePropertyChanged(PropertyChangedEventArgs e) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }

        protected void PropogatePropertyChanged(PropertyChangedEventArgs e) {
            var eldetorEventArgs = e as EldetorPropertyChangedEventArgs;
            // Plain PropertyChangedEventArgs are always forwarded. The same args object is
            // re-raised with this object as sender, so it carries the child's property name.
            if (eldetorEventArgs != null && !eldetorEventArgs.MakesChannelDirty)
                return;

            RaisePropertyChanged(e);
        }

        /// <summary>
        /// Calls to this method, including evaluation of their arguments, are removed from builds
        /// without DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void VerifyPropertyName (string propertyName) {
            Type type = GetType();

            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (type.GetProperty(propertyName) == null)
                string.Format(ERROR_MSG, propertyName, type.FullName);
        }        
    }
}
