using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Alrora.SystemDevice.QueueDevice
{
    /// <summary>
    /// Frame text as the export dialog shows it: "\0x0B", "\0x1C\0x0D" (a backslash and 0x with two hex digits
    /// per byte; "\n" stands for a line feed, "\r" for a carriage return); any other character is itself.
    /// </summary>
    public static class HexString
    {
        public static byte[] DecodeToArray(string text)
        {
            var bytes = new List<byte>();
            if (string.IsNullOrEmpty(text))
                return bytes.ToArray();

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 4 < text.Length && text[i + 1] == '0' && (text[i + 2] == 'x' || text[i + 2] == 'X')
                    && byte.TryParse(text.Substring(i + 3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
                {
                    bytes.Add(value);
                    i += 4;
                }
                else if (text[i] == '\\' && i + 1 < text.Length && (text[i + 1] == 'n' || text[i + 1] == 'r'))
                {
                    bytes.Add(text[i + 1] == 'n' ? (byte)'\n' : (byte)'\r');
                    i++;
                }
                else
                {
                    bytes.AddRange(Encoding.UTF8.GetBytes(text[i].ToString()));
                }
            }
            return bytes.ToArray();
        }
    }
}
