/*
 * Wraps an assembly-resolve request so a handler can supply the assembly from a file path or raw
 * bytes, loading it for reflection only or for execution as fixed when the wrapper is built.
 */
using System;
using System.Reflection;

namespace Alrora.Share
{
    public class AlroraResolveEventArgs : ResolveEventArgs
    {
        public AlroraResolveEventArgs(ResolveEventArgs args, bool reflectOnly) : base(args.Name, args.RequestingAssembly)
        {
            ReflectOnly = reflectOnly;
        }

        public bool ReflectOnly { get; private set; }
        /// <summary>
        /// Stays null until a LoadAssembly overload runs; each call replaces any earlier value.
        /// </summary>
        public Assembly Assembly { get; private set; }

        public void LoadAssembly(string path)
        {
            Assembly = ReflectOnly ? Assembly.ReflectionOnlyLoadFrom(path) : Assembly.LoadFile(path);
        }

        public void LoadAssembly(byte[] rawBytes)
        {
            Assembly = ReflectOnly ? Assembly.ReflectionOnlyLoad(rawBytes) : Assembly.Load(rawBytes);
        }
    }
}
