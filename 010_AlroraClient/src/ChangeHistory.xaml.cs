using Alrora.Client.UserControls;
using Alrora.Core.AlroraIndex;
using Alrora.Core.AlroraServer;
using Alrora.Core.Library;
using System.Windows;

namespace Alrora.Client
{
    /// <summary>
    /// Which revision a saved configuration revision is compared against.
    /// </summary>
    public enum ChangeHistoryCompareTo
    {
        Prev,
        Next,
        Current
    }
}
