namespace Alrora.Device
{
    using System.Collections.Generic;
    using System;

    /// <summary>
    /// Container class for internal reference updated event arguments
    /// </summary>
    public class InternalReferenceUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// The list is stored by reference, not copied, so changes made to it by the raiser or by
        /// any listener are visible to everyone holding these arguments.
        /// </summary>
        private List<InternalReferenceReplacement> updatedReferences;

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalReferenceUpdatedEventArgs"/> class.
        /// </summary>
        /// <param name="updatedReferences">
        /// The updated references.
        /// </param>
        public InternalReferenceUpdatedEventArgs(List<InternalReferenceReplacement> updatedReferences)
        {
            this.UpdatedReferences = updatedReferences;
        }

        /// <summary>
        /// Gets or sets UpdatedReferences.
        /// </summary>
        public List<InternalReferenceReplacement> UpdatedReferences
        {
            get { return this.updatedReferences; }
            // Private setter means the list can only be replaced through the constructor; its
            // contents can still be changed.
            private set { this.updatedReferences = value; }
        }
    }
}
