/*
 * Keeps one shared instance per distinct value for each registered type, comparing values with a
 * hash and an equality function supplied at registration. RegisterType must be called for a type
 * before Get or Add, or they throw. Each value is wrapped in ObjectCacheItem, whose GetHashCode
 * and Equals defer to its parent collection's functions, so the dictionary matches by those rules
 * instead of by reference. Add stores a value only if no matching one is present, and Get returns
 * the stored match.
 */
using System;
using System.Collections.Generic;

namespace Alrora.Share
{
    public class ObjectCache
    {
        /// <summary>
        /// Maps each registered type to its ObjectCollection&lt;T&gt;, stored as object and cast
        /// back in Get and Add.
        /// </summary>
        private readonly Dictionary<Type, object> m_Collections = new Dictionary<Type, object>();

        public class ObjectCollection<T>
        {
            /// <summary>
            /// Key and value are the same wrapper, so a lookup by an equal probe wrapper can return
            /// the stored wrapper and its original item.
            /// </summary>
            public readonly Dictionary<ObjectCacheItem<T>, ObjectCacheItem<T>> m_CachedItems
                = new Dictionary<ObjectCacheItem<T>, ObjectCacheItem<T>>();

            public ObjectCollection(Func<T, int> hashCodeFunc, Func<T, T, bool> equalsFunc)
            {
                HashCodeFunc = hashCodeFunc;
                EqualsFunc = equalsFunc;
            }

            public Dictionary<ObjectCacheItem<T>, ObjectCacheItem<T>> CacheItems
            {
                get { return (m_CachedItems); }
            }

            public Func<T, int> HashCodeFunc { get; private set; }
            public Func<T, T, bool> EqualsFunc { get; private set; }
        }

        public class ObjectCacheItem<T>
        {
            public ObjectCacheItem(ObjectCollection<T> parent, T item)
            {
                Parent = parent;
                Item = item;
            }

            public T Item { get; set; }
            public ObjectCollection<T> Parent { get; set; }

            public override int GetHashCode()
            {
                // The hash comes only from the item through the parent's function, so the
                // dictionary treats two wrappers with equal items as one key.
                return Parent.HashCodeFunc(Item);
            }

            public override bool Equals(object obj)
            {
                // EqualsFunc decides whether this wrapper's item and the other wrapper's item match.
                var other = obj as ObjectCacheItem<T>;
                return other != null && Parent.EqualsFunc(Item, other.Item);
            }
        }

        public void RegisterType<T>(Func<T, int> hashCodeFunc, Func<T, T, bool> equalsFunc)
        {
            Type type = typeof (T);

            // Only the first registration for a type takes effect, and later calls with other
            // functions are ignored.
            if (!m_Collections.ContainsKey(type))
            {
                m_Collections.Add(type, new ObjectCollection<T>(hashCodeFunc, equalsFunc));
            }
        }

        public T Get<T>(T item)
        {
            Type type = typeof (T);
            object obj;
            // The lookup uses the compile-time T, so an item passed as a base type is looked up
            // under the base type's registration.
            if (!m_Collections.TryGetValue(typeof (T), out obj))
            {
                throw new Exception(string.Format("No type registered with type {0}", type));
            }
            else
            {
                var collection = (ObjectCollection<T>) obj;
                ObjectCacheItem<T> cachedItem;
                // The wrapper is a probe only, used for the lookup and never stored.
                var wrappedItem = new ObjectCacheItem<T>(collection, item);
                if (collection.CacheItems.TryGetValue(wrappedItem, out cachedItem))
                    return cachedItem.Item;
            }
            // A miss returns default(T), which is null for reference types, so a cached null
            // cannot be told apart from a miss.
            return default(T);
        }

        public void Add<T>(T item)
        {

            Type type = typeof(T);
            object obj;
            if (!m_Collections.TryGetValue(typeof(T), out obj))
            {
                throw new Exception(string.Format("No type registered with type {0}", type));
            }
            else
            {
                var collection = (ObjectCollection<T>)obj;
                ObjectCacheItem<T> cachedItem;
                
                var wrappedItem = new ObjectCacheItem<T>(collection, item);
                // If a matching item already exists, the cache keeps the first instance and drops
                // the new one.
                if (!collection.CacheItems.TryGetValue(wrappedItem, out cachedItem))
                {
                    wrappedItem = new ObjectCacheItem<T>(collection, item);
                    collection.CacheItems.Add(wrappedItem, wrappedItem);
                }
            }
        }
    }
}
