using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alrora.MessageViewers
{
    /// <summary>
    /// Tells the type of embedded data from its first bytes (signatures of common document and
    /// image formats); text that matches none is "text/plain".
    /// </summary>
    public static class MimeType
    {
        private static readonly List<Tuple<byte[], string, string>> Signatures = new List<Tuple<byte[], string, string>>
        {
            Tuple.Create(Encoding.ASCII.GetBytes("%PDF"), "application/pdf", ".pdf"),
            Tuple.Create(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, "image/png", ".png"),
            Tuple.Create(new byte[] { 0xFF, 0xD8, 0xFF }, "image/jpeg", ".jpg"),
            Tuple.Create(Encoding.ASCII.GetBytes("GIF8"), "image/gif", ".gif"),
            Tuple.Create(Encoding.ASCII.GetBytes("BM"), "image/bmp", ".bmp"),
            Tuple.Create(new byte[] { 0x49, 0x49, 0x2A, 0x00 }, "image/tiff", ".tif"),
            Tuple.Create(new byte[] { 0x4D, 0x4D, 0x00, 0x2A }, "image/tiff", ".tif"),
            Tuple.Create(new byte[] { 0x50, 0x4B, 0x03, 0x04 }, "application/zip", ".zip"),
            Tuple.Create(Encoding.ASCII.GetBytes("{\\rtf"), "application/rtf", ".rtf"),
            Tuple.Create(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, "application/msword", ".doc"),
        };

        public static string GetMimeFromBytes(byte[] data)
        {
            if (data == null || data.Length == 0) return "text/plain";
            var match = Signatures.FirstOrDefault(s => data.Length >= s.Item1.Length && s.Item1.Select((b, i) => data[i] == b).All(x => x));
            if (match != null) return match.Item2;
            var start = Encoding.UTF8.GetString(data, 0, Math.Min(data.Length, 256)).TrimStart();
            if (start.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase)) return "text/xml";
            if (start.StartsWith("<html", StringComparison.OrdinalIgnoreCase) || start.StartsWith("<!DOCTYPE html", StringComparison.OrdinalIgnoreCase)) return "text/html";
            return data.Take(512).Any(b => b < 9 || (b > 13 && b < 32)) ? "application/octet-stream" : "text/plain";
        }

        public static string GetMimeFromBytes(string data)
        {
            return GetMimeFromBytes(Encoding.UTF8.GetBytes(data ?? string.Empty));
        }

        public static string GetDefaultExtension(string mimeType)
        {
            var match = Signatures.FirstOrDefault(s => s.Item2 == mimeType);
            if (match != null) return match.Item3;
            switch (mimeType)
            {
                case "text/xml": return ".xml";
                case "text/html": return ".html";
                case "application/octet-stream": return ".bin";
                default: return ".txt";
            }
        }
    }
}
