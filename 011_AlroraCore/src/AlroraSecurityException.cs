/*
 * Exception whose message is passed straight to the base Exception.
 */
using System;

namespace Alrora.Core
{
    public class AlroraSecurityException : Exception
    {
        public AlroraSecurityException(string message) : base(message)
        {
        }
    }
}
