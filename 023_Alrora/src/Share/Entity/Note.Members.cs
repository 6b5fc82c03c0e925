using System.ComponentModel;

namespace Alrora.Share.Entity
{
    public partial class Note : IEditableObject
    {
        private string m_OriginalData;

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
