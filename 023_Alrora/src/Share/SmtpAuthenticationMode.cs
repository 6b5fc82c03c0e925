namespace Alrora.Share
{
    /// <summary>
    /// auth modes for SMTP
    /// </summary>
    public enum SmtpAuthenticationMode
    {
        /// <summary>
        /// SMTP authentication choices; None means no credentials are sent.
        /// </summary>
        None,
        Basic,
        Ntlm
    }
}
