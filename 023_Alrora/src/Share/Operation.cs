namespace Alrora.Share
{
    /// <summary>
    /// Operation Status type enum
    /// </summary>
    public enum Operation
    {
        /// <summary>
        /// The trailing comments record the implicit numeric values 0 to 3; reordering members
        /// changes them.
        /// </summary>
        DELETE, //0
        INSERT, //1
        EQUAL,  //2
        MIXED  //3
    }
}
