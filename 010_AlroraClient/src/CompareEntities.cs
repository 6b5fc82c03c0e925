namespace Alrora.Client
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Equality of entities by a key (e.g. RepositoryKey), for synchronising a collection with
    /// what the server sent.
    /// </summary>
    public class CompareEntities<T> : IEqualityComparer<T>
    {
        private readonly Func<T, object> m_Key;

        public CompareEntities(Func<T, object> key)
        {
            m_Key = key;
        }

        public bool Equals(T x, T y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            return Equals(m_Key(x), m_Key(y));
        }

        public int GetHashCode(T obj)
        {
            var key = obj == null ? null : m_Key(obj);
            return key == null ? 0 : key.GetHashCode();
        }
    }
}
