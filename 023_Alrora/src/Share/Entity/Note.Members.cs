using System.ComponentModel;

namespace Alrora.Share.Entity
{
    public partial class Note : IEditableObject
    {
        private string m_OriginalData;

        /// <summary>True while the note has not been stored yet.</summary>
        public bool IsNew
        {
            get { return CreatedDateTime == default(System.DateTime); }
        }

        /// <summary>True while an edit changed the text.</summary>
        public bool IsDirty
        {
            get { return m_OriginalData != null && m_OriginalData != Data; }
        }

        public void BeginEdit()
        {
            m_OriginalData = Data;
        }

        public void CancelEdit()
        {
            Data = m_OriginalData;
        }

        public void EndEdit()
        {
            m_OriginalData = null;
        }
    }
}
