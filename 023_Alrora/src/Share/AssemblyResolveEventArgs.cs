using System;

namespace Alrora.Share
{
    /// <summary>
    /// The name of an assembly to resolve, passed to an AssemblyResolverCallback across application
    /// domains (ResolveEventArgs itself cannot cross them).
    /// </summary>
    [Serializable]
    public class AssemblyResolveEventArgs : EventArgs
    {
        public AssemblyResolveEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
