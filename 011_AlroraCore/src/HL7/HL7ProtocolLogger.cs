using System;
using System.IO;
using System.Linq;
using System.Text;


namespace Alrora.Core.HL7
{
    #region ExceptionEventArg

    public class ExceptionEventArg : EventArgs
    {
        private Exception exception;

        public ExceptionEventArg( Exception ex )
        {
            this.Exception = ex;
        }

        public Exception Exception
        {
            get { return exception;  }
            private set { exception = value; }
        }
    }

    #endregion


    #region HL7ProtocolLogger

    /// <summary>
    /// Responsible to logging the communication to be processed.
    /// </summary>
    public class HL7ProtocolLogger : IDisposable
    {
        /// <summary>
        /// For a null or empty path, FilePath and FileName stay null.
        /// </summary>
        public HL7ProtocolLogger( string filePath )
        {
            if ( string.IsNullOrEmpty( filePath ) == false )
            {
                this.FilePath = filePath;
                this.FileName = Path.GetFileName( filePath );
            }
        }

        public void Close()
        {
            // Setting the level to None closes and releases the file.
            this.LogLevel = ProtocolLogLevel.None;
        }

        #region Member Variables

        /// <summary>
        /// The stream to log to
        /// </summary>
        private FileStream stream;

        /// <summary>
        /// the logging level
        /// </summary>
        private ProtocolLogLevel logLevel;

        private readonly object streamLock = new object();

        /// <summary>
        /// Write and close failures are reported here rather than thrown. With no handler attached,
        /// they are dropped.
        /// </summary>
        public EventHandler<ExceptionEventArg> OnError;

        private string fileName;

        private string filePath;

        #endregion

        #region Logging Members


        /// <summary>
        /// Get the stream to write to. If the log level disallows writing, returns null
        /// </summary>
        private FileStream LogStream
        {
            // Opens the file lazily, positioned at its end, sharing read and write access with other
            // handles. If opening fails, logging is switched off so later calls get null, and the
            // exception goes to the caller.
            get
            {
                //if the stream is not null, always return it
                if ( this.stream != null )
                    return this.stream;

                //if the log level disallows writing, return null
                if ( this.LogLevel == ProtocolLogLevel.None )
                    return null;
                try
                {
                    var newStream = new FileStream( this.FilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite );
                    newStream.Seek( 0, SeekOrigin.End );
                    return this.stream = newStream;
                }
                catch
                {
                    this.stream = null;
                    // The field is set directly, bypassing the setter's close logic, since no
                    // stream is open.
                    this.logLevel = ProtocolLogLevel.None;
                    throw;
                }
            }
        }



        /// <summary>
        /// The name of the log file
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            private set { fileName = value; }
        }


        /// <summary>
        /// The full path of the log file
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            private set { filePath = value; }
        }


        /// <summary>
        /// the logging level
        /// </summary>
        public ProtocolLogLevel LogLevel
        {
            get { return this.logLevel; }
            set
            {
                this.logLevel = value;

                // Only None needs work here. Any other level opens the file on the next Log call.
                if ( this.logLevel != ProtocolLogLevel.None )
                    return;

                try
                {
                    lock ( this.streamLock )
                    {
                        // The field is cleared before Close so that, even if Close throws, the
                        // next write opens a new stream.
                        var theStream = this.stream;

                        if ( theStream != null )
                        {
                            this.stream = null;
                            theStream.Close();
                        }
                    }
                }
                catch ( Exception ex )
                {
                    if ( OnError != null )
                        OnError( this, new ExceptionEventArg( new Exception( string.Format( "Error closing debug stream {0}.", this.FilePath ), ex ) ) );
                    this.logLevel = ProtocolLogLevel.None;
                }
            }
        }

        ///<summary>
        /// Log a string message to the log file
        ///</summary>
        public void Log( string message, params object[] args )
        {
            var stream = this.LogStream;
            if ( stream == null )
                return;

            try
            {
                lock ( this.streamLock )
                {
                    // This runs inside the lock, so truncation cannot interleave with another
                    // write or with closing.
                    CheckSize();

                    var dateBytes = System.Text.Encoding.UTF8.GetBytes( DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss.ffff" ) );
                    stream.Write( dateBytes, 0, dateBytes.Length );
                    stream.WriteByte( (byte)' ' );

                    // Braces in message are format placeholders. A mismatch with args throws
                    // FormatException, which reaches OnError after the timestamp has been written.
                    var formattedMessage = string.Format( message, args );
                    var messageBytes = System.Text.Encoding.UTF8.GetBytes( formattedMessage );
                    stream.Write( messageBytes, 0, messageBytes.Length );
                    stream.WriteByte( (byte)'\r' );
                    stream.WriteByte( (byte)'\n' );
                }
            }
            catch ( Exception ex )
            {
                if ( OnError != null )
                    OnError( this, new ExceptionEventArg( new Exception( string.Format( "Error writing to HL7 debug stream {0}.", this.FileName ), ex ) ) );
            }
        }

        ///<summary>
        /// Log a data block to the log file
        ///</summary>
        public void Log( byte[] data, int offset, int length )
        {
            var stream = this.LogStream;
            if ( stream == null )
                return;

            try
            {
                lock ( this.streamLock )
                {
                    CheckSize();
                    // Raw bytes are written with no timestamp or line break, and are flushed at
                    // once.
                    stream.Write( data, offset, length );
                    stream.Flush();
                }
            }
            catch ( Exception ex )
            {
                if ( OnError != null )
                    OnError( this, new ExceptionEventArg( new Exception( string.Format( "Error writing to HL7 debug stream {0}.", this.FileName ), ex ) ) );
            }
        }

        ///<summary>
        /// Checks size of the stream and sets it back to 0 length if over maximum allowable size
        ///</summary>
        private void CheckSize()
        {
            // Reads the field rather than LogStream, so a size check never opens the file.
            var stream = this.stream;

            if ( stream == null )
                return;

            // Above 100,000,000 bytes the file is truncated to zero length, discarding all earlier
            // entries.
            if ( stream.Length > 100000000L )
            {
                stream.SetLength( 0 );
                // The lock is reentrant for the same thread, and the nested CheckSize sees a
                // length of 0, so this recursion stops after one entry. The "Log Reset" line is
                // written before the caller's own entry.
                this.Log( "Log Reset" );
            }
        }

        ///<summary>
        /// Close the log file
        ///</summary>
        public void Dispose()
        {
            // Same as Close: dropping the level to None closes the file.
            this.LogLevel = ProtocolLogLevel.None;
        }
        #endregion
    }
    #endregion
}
