// Stand-in for Microsoft.Owin.FileSystems (IFileSystem, PhysicalFileSystem): files under a root folder.
using System;
using System.IO;

namespace Microsoft.Owin.FileSystems
{
    public interface IFileSystem
    {
        /// <summary>Full path of the file at <paramref name="subpath"/>, or false when there is none.</summary>
        bool TryGetFileInfo(string subpath, out string physicalPath);
    }

    public class PhysicalFileSystem : IFileSystem
    {
        private readonly string _root;

        public PhysicalFileSystem(string root)
        {
            _root = Path.GetFullPath(root);
        }

        public bool TryGetFileInfo(string subpath, out string physicalPath)
        {
            physicalPath = Path.GetFullPath(Path.Combine(_root, (subpath ?? string.Empty).TrimStart('/')));
            // Nothing outside the root is served.
            return physicalPath.StartsWith(_root, StringComparison.Ordinal) && File.Exists(physicalPath);
        }
    }
}
