namespace Alrora.Share
{
    /// <summary>
    /// enum Language for using as arguement to specify language to operate in 
    /// </summary>
    public enum Language
    {
        /// <summary>
        /// Source language to operate in, with C# as the first value.
        /// </summary>
        CSharp,
        VisualBasic,
        /// <summary>
        /// Other names of CSharp used by device configurations.
        /// </summary>
        CS = CSharp,
        Csharp = CSharp
    }
}
