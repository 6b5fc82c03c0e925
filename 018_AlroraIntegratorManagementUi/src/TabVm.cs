using System.ComponentModel;
using System.Windows;
using Alrora.Core;

namespace Alrora.Integrator.ManagementUi
{
	/// <summary>
	/// A tab of the main window: its header, the view it shows and the collection that view lists.
	/// </summary>
	public class TabVm : ViewModelBase
	{
		public TabVm(MainWindowVm mainWindowVm, string header, TabTypes tabType)
		{
			Header = header;
			TabType = tabType;
			TabContent = tabType == TabTypes.RemoteAgents
				? (FrameworkElement)new RemoteAgentTab(mainWindowVm)
				: new PendingRemoteAgentTab(mainWindowVm);
		}

		public string Header { get; private set; }

		public TabTypes TabType { get; private set; }

		public FrameworkElement TabContent { get; private set; }

		public ICollectionView Collection { get; set; }

		public bool IsFirstTab { get; set; }

		public bool IsLastTab { get; set; }
	}
}
