/*
 * Lets a ParserError be thrown as an exception. Message returns the error's formatted text, which
 * already includes the path and offset.
 */
using System;

namespace Alrora.Core.HL7
{
    public class ParserException : Exception
    {
        private ParserError _parserError;

        public ParserException(ParserError parserError)
            : base()
        {
            this.ParserError = parserError;
        }

        public ParserError ParserError
        {
            get { return _parserError; }
            private set { _parserError = value; }
        }

        public override string Message
        {
            get
            {
                return this.ParserError.Message;
            }
        }
    }
}
