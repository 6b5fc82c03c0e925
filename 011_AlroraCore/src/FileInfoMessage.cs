/*
 * Serializable summary of a file: its full path, and its length as text produced by
 * FileLengthToString.
 */
using System.Runtime.Serialization;

namespace Alrora.Core
{
    [DataContract]
    public class FileInfoMessage
    {
        /// <summary>
        /// Parameterless constructor leaves both values null.
        /// </summary>
        public FileInfoMessage() { }

        public FileInfoMessage(System.IO.FileInfo fileInfo)
        {
            this.Name = fileInfo.FullName;
            this.Size = FileLengthToString.BytesToString(fileInfo.Length);
        }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Size { get; private set; }
    }
}
