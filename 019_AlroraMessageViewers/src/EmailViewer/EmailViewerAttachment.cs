/*
 * Pairs an attachment's name with its bytes; Size gives " (999 B)" below 1000 bytes, otherwise
 * whole thousands, e.g. 2500 gives " (2 KB)".
 */
namespace Alrora.MessageViewers.EmailViewer
{
    public class EmailViewerAttachment
    {
        public string Name { get; set; }
        public byte[] Binary { get; set; }
        public string Size
        {
            get
            {
                return Binary != null ? Binary.Length < 1000 ? " (" + Binary.Length + " B)" : " (" + Binary.Length/1000 + " KB)" : "?";
            }
        }
    }
}
