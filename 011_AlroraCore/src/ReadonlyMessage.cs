/*
 * Wraps a fixed string as a message whose content never changes: SetData does nothing, Modified is
 * always false, Position is always 0, and Source is always StreamSource.Empty.
 */
using System.Text;

namespace Alrora.Core
{
    /// <summary>
    /// Class provides an immutable message object.
    /// </summary>
    public class ReadonlyMessage : IMessage, IMessageData
    {
        #region Ctor
        public ReadonlyMessage(string message)
        {
            Data = message;
        }
        #endregion

        #region Properties
        public bool Modified
        {
            get { return false; }
        } 

        public string Data {get; private set;}
        public byte[] RawData
        {
            // Data is encoded again as ASCII on every read, so characters outside ASCII come out
            // as '?'.
            get { return Encoding.ASCII.GetBytes(Data); }
        }
        public long Position
        {
            get { return 0; }
        }
        public int Size
        {
            get { return Data.Length; }
        }

        public void SetData(string value)
        {
        }
        #endregion

        public IMessageSource Source
        {
            get { return StreamSource.Empty; }
        }
    }
}
