using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alrora.Core;
using Alrora.Core.Interface;
using Alrora.Queue.Entity;
using Ionic.Zip;
using Ionic.Zlib;

namespace Alrora.Share
{
    /// <summary>
    /// The attachments of a message: entries of a zip archive kept in the message's
    /// AttachmentDataBytes. Changes stay in memory until Save writes the archive back.
    /// </summary>
    public class MessageAttachmentCollection : IMessageAttachmentCollection
    {
        private readonly Message m_Message;
        private ZipFile m_Zip;
        private bool m_HasUpdates;

        public MessageAttachmentCollection(Message message)
        {
            m_Message = message;
        }

        private ZipFile Zip
        {
            get
            {
                if (m_Zip == null)
                {
                    var bytes = m_Message == null ? null : m_Message.AttachmentDataBytes;
                    m_Zip = bytes == null || bytes.Length == 0 ? new ZipFile() : ZipFile.Read(new MemoryStream(bytes));
                }
                return m_Zip;
            }
        }

        public bool HasUpdates => m_HasUpdates;

        public int Count => Zip.Count;

        public ICollection<string> Paths => Zip.EntryFileNames;

        public IMessageAttachment this[string path]
        {
            get
            {
                var entry = Zip[path];
                return entry == null ? null : new MessageAttachment(entry);
            }
        }

        /// <summary>The archive as bytes, including changes not yet saved; null when empty.</summary>
        public byte[] AttachmentDataBytes
        {
            get
            {
                if (!m_HasUpdates)
                    return m_Message == null ? null : m_Message.AttachmentDataBytes;
                if (Zip.Count == 0)
                    return null;
                using (var stream = new MemoryStream())
                {
                    Zip.Save(stream);
                    return stream.ToArray();
                }
            }
        }

        public IMessageAttachment Add(string path, Stream stream, bool shouldCompress)
        {
            return Add(path, ReadAll(stream), shouldCompress);
        }

        public IMessageAttachment Add(string path, string data)
        {
            return Add(path, System.Text.Encoding.UTF8.GetBytes(data ?? string.Empty), true);
        }

        public IMessageAttachment Add(string path, byte[] data, bool shouldCompress)
        {
            if (Zip.ContainsEntry(path))
                Zip.RemoveEntry(path);
            var entry = Zip.AddEntry(path, data);
            entry.CompressionLevel = shouldCompress ? CompressionLevel.Default : CompressionLevel.None;
            m_HasUpdates = true;
            return new MessageAttachment(entry);
        }

        public IMessageAttachment AddFile(string pathInContainer, string pathOnDisk, bool shouldCompress)
        {
            return Add(pathInContainer, File.ReadAllBytes(pathOnDisk), shouldCompress);
        }

        public IMessageAttachment Serialize(string path, object objectToSerialize)
        {
            return Add(path, Serialization.Serialize(objectToSerialize));
        }

        public IEnumerable<IMessageAttachment> List()
        {
            return Zip.Entries.Select(e => (IMessageAttachment)new MessageAttachment(e)).ToList();
        }

        public bool Remove(string path)
        {
            if (!Zip.ContainsEntry(path))
                return false;
            Zip.RemoveEntry(path);
            m_HasUpdates = true;
            return true;
        }

        public void Clear()
        {
            foreach (var name in Zip.EntryFileNames.ToList())
                Zip.RemoveEntry(name);
            m_HasUpdates = true;
        }

        /// <summary>Writes the archive back into the message.</summary>
        public void Save()
        {
            if (!m_HasUpdates)
                return;
            if (m_Message != null)
                m_Message.AttachmentDataBytes = AttachmentDataBytes;
            m_Zip = null;
            m_HasUpdates = false;
        }

        /// <summary>Adds (or replaces with) every attachment of another collection.</summary>
        public void Import(IMessageAttachmentCollection otherMessageAttachmentCollection)
        {
            if (otherMessageAttachmentCollection == null)
                return;
            foreach (var attachment in otherMessageAttachmentCollection.List())
                Add(attachment.Path, attachment.GetBytes(), attachment.Compressed);
        }

        public IEnumerator<IMessageAttachment> GetEnumerator()
        {
            return List().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
