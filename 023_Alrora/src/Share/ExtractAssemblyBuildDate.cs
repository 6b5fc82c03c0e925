using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Alrora.Share
{
    public static class ExtractAssemblyBuildDate
    {
        public static DateTime GetBuildDateTime(Assembly assembly)
        {
            // Assemblies without a file on disk, such as those loaded from memory, give
            // DateTime.MinValue.
            if (File.Exists(assembly.Location))
                return GetBuildDateTime(assembly.Location);
            return DateTime.MinValue;
        }

        /// <summary>
        /// Gets the date and time that the file was linked.
        /// </summary>
        /// <param name="path"><para>The Portable Executable (PE) file.</para></param>
        /// <returns>The data and time that the PE file was linked, or <see cref="F:System.DateTime.MinValue"/> if the linker timestamp uses an unsupported format.</returns>
        public static DateTime GetBuildDateTime(this string path)
        {
            // See WinNT.h for the definition of the field

            byte[] image = new byte[Math.Max(Marshal.SizeOf(typeof(_IMAGE_FILE_HEADER)), 4)];
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // e_lfanew (dword) contains the location of the PE portion of the executable
                stream.Position = 60;
                stream.Read(image, 0, 4);
                // Offset 60 holds a 4-byte offset to the PE signature. Reading it reuses the start
                // of the header buffer.
                stream.Position = BitConverter.ToUInt32(image, 0);

                // there should be a four byte signature, followed directly by the image header structure
                stream.Read(image, 0, 4);
                // The 4 signature bytes read above are overwritten here. The buffer then holds
                // exactly the file header that follows the signature.
                stream.Read(image, 0, image.Length);
            }

            // The buffer is pinned so that PtrToStructure reads from a fixed address. It is freed
            // in finally even if marshalling throws.
            GCHandle handle = GCHandle.Alloc(image, GCHandleType.Pinned);
            try
            {
                var header = (_IMAGE_FILE_HEADER)Marshal.PtrToStructure(
                    handle.AddrOfPinnedObject(),
                    typeof(_IMAGE_FILE_HEADER));

                // TimeDateStamp counts seconds from 1970-01-01, so a stamp of 86400 gives one day
                // later. The result has an unspecified DateTimeKind, although the stamp counts
                // from a UTC base.
                return new DateTime(1970, 1, 1) + new TimeSpan(header.TimeDateStamp * TimeSpan.TicksPerSecond);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// IMAGE_FILE_HEADER
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct _IMAGE_FILE_HEADER
        {
            public ushort Machine;
            public ushort NumberOfSections;
            /// <summary>
            /// Must stay third, after two ushort fields, so that sequential layout puts it at byte
            /// offset 4 of the header.
            /// </summary>
            public uint TimeDateStamp;   // time_t = long, __time32_t = long
            public uint PointerToSymbolTable;
            public uint NumberOfSymbols;
            public ushort SizeOfOptionalHeader;
            public ushort Characteristics;
        }
    }
}
