namespace Alrora.Share
{
    /// <summary>
    /// enum to define different service account types
    /// </summary>
    public enum ServiceAccountType
    {
        /// <summary>
        /// Account a service runs under.
        /// </summary>
        AlroraServiceAccount,
        LocalSystemAccount,
        UserAccount
    }
}
