// Stand-in for the WinForms hex box control: shows the bytes of a byte provider as a hex dump
// (offset, 16 hex bytes, text) in a read-only text box, with two status labels below it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Be.Windows.Forms
{
    public interface IByteProvider
    {
        long Length { get; }
        byte ReadByte(long index);
    }

    public class DynamicByteProvider : IByteProvider
    {
        private readonly List<byte> bytes;

        public DynamicByteProvider(byte[] data)
        {
            bytes = new List<byte>(data ?? new byte[0]);
        }

        public List<byte> Bytes { get { return bytes; } }
        public long Length { get { return bytes.Count; } }
        public byte ReadByte(long index) { return bytes[(int)index]; }
    }

    public class HexBox : TextBox
    {
        private IByteProvider byteProvider;

        public HexBox()
        {
            Multiline = true;
            ReadOnly = true;
            ScrollBars = ScrollBars.Vertical;
            Font = new Font(FontFamily.GenericMonospace, 9f);
        }

        public IByteProvider ByteProvider
        {
            get { return byteProvider; }
            set { byteProvider = value; Text = Dump(value); }
        }

        private static string Dump(IByteProvider provider)
        {
            if (provider == null) return string.Empty;
            var text = new StringBuilder();
            for (long line = 0; line < provider.Length; line += 16)
            {
                text.Append(line.ToString("X8")).Append("  ");
                var chars = new StringBuilder();
                for (long i = line; i < line + 16; i++)
                {
                    if (i < provider.Length)
                    {
                        var b = provider.ReadByte(i);
                        text.Append(b.ToString("X2")).Append(' ');
                        chars.Append(b >= 32 && b < 127 ? (char)b : '.');
                    }
                    else
                    {
                        text.Append("   ");
                    }
                }
                text.Append(' ').Append(chars).Append("\r\n");
            }
            return text.ToString();
        }
    }

    public class HexEditorControl : UserControl
    {
        private readonly HexBox hexBox = new HexBox { Dock = DockStyle.Fill };
        private readonly Label status1 = new Label { Dock = DockStyle.Left, AutoSize = true };
        private readonly Label status2 = new Label { Dock = DockStyle.Right, AutoSize = true };

        public HexEditorControl()
        {
            var statusBar = new Panel { Dock = DockStyle.Bottom, Height = 20 };
            statusBar.Controls.Add(status1);
            statusBar.Controls.Add(status2);
            Controls.Add(hexBox);
            Controls.Add(statusBar);
        }

        public HexBox HexBox { get { return hexBox; } }

        public IByteProvider ByteProvider
        {
            get { return hexBox.ByteProvider; }
            set { hexBox.ByteProvider = value; }
        }

        public string StatusLabel1
        {
            get { return status1.Text; }
            set { status1.Text = value; }
        }

        public string StatusLabel2
        {
            get { return status2.Text; }
            set { status2.Text = value; }
        }
    }
}
