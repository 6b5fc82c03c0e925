namespace Alrora.Share.Entity
{
    /// <summary>
    /// Repository type specifying alrora or queue
    /// </summary>
    public enum RepositoryType  
    {
        /// <summary>
        /// Explicit values mark which repository a record belongs to, with zero meaning not set.
        /// </summary>
        NotSet=0,
        Queue =1,
        CNXN  =2,
        External=3,
        SqlLocalDb=4
        
    }
}
