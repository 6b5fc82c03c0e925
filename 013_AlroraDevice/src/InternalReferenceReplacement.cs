namespace Alrora.Device
{
    /// <summary>
    /// Container class for internal reference replacement
    /// </summary>
    public class InternalReferenceReplacement
    {
        /// <summary>
        /// Names are kept as plain strings and never parsed, so equal assemblies written
        /// differently do not compare equal here.
        /// </summary>
        private string oldAssemblyNameString;
        private string newAssemblyNameString;

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalReferenceReplacement"/> class.
        /// </summary>
        /// <param name="oldAn">
        /// The old AN.
        /// </param>
        /// <param name="newAn">
        /// The new AN.
        /// </param>
        public InternalReferenceReplacement(string oldAn, string newAn)
        {
            // Neither name is checked, so null or empty strings are stored as given and callers
            // must handle them.
            this.OldAssemblyNameString = oldAn;
            this.NewAssemblyNameString = newAn;
        }

        /// <summary>
        /// Gets or sets OldAssemblyNameString
        /// </summary>
        public string OldAssemblyNameString
        {
            get
            {
                return this.oldAssemblyNameString;
            }

            // Both names stay publicly settable after construction, so a replacement shared
            // between listeners can be altered by any of them.
            set
            {
                this.oldAssemblyNameString = value;
            }
        }

        /// <summary>
        /// Gets or sets NewAssemblyNameString
        /// </summary>
        public string NewAssemblyNameString
        {
            get
            {
                return this.newAssemblyNameString;
            }

            set
            {
                this.newAssemblyNameString = value;
            }
        }
    }
}
