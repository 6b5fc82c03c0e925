using System;
using System.Security;

namespace Alrora.Core
{
    public static class SecureStringExtensions
    {
        /// <summary>
        /// A read-only SecureString holding the text (the counterpart of ConvertToUnsecureString).
        /// </summary>
        public static SecureString ToSecureString(this string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            var secure = new SecureString();
            foreach (var c in value)
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }
    }
}
