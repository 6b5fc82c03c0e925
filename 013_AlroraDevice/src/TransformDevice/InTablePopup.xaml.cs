/*
 * Edits the transform's input tables in a window that opens centred on the application's main
 * window and is bound to the shared view model. The window watches the InTables collection's
 * PropertyChanged notifications, and any notification marks the view model as changed. When the
 * window closes, one compile is queued in the configuration's base class language, and only if
 * something changed.
 */
namespace Alrora.Device.TransformDevice
{
	using System.Windows;
	using System.Linq;
	using System.ComponentModel;
	using System.Windows.Controls;

	using Alrora.Core;

	/// <summary>
	/// Interaction logic for InTablePopup.xaml
	/// </summary>
	public partial class InTablePopup : Window
	{
		private TransformViewModel vm;
        private bool IsViewModelChanged = false;

		public InTablePopup(TransformViewModel vm, FrameworkElement parentElement)
		{
			this.InitializeComponent();

            this.vm = vm;
            this.ParentElement = parentElement;
            this.DataContext = vm;

			// Open in center of owner.
			this.Owner = Application.Current.MainWindow;
			this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

			// FirstOrDefault leaves the selection null when InTables is empty.
			if (this.vm.SelectedInTable == null)
			{
				vm.SelectedInTable = vm.Config.InTables.FirstOrDefault();
			}
			
            // Track changes to viewmodel to Compile due to editing Table in popup
            ((INotifyPropertyChanged)vm.Config.InTables).PropertyChanged += new PropertyChangedEventHandler(InTablePopup_PropertyChanged);
            // The cast above throws if InTables does not implement INotifyPropertyChanged, so this
            // handler is reached only when it does.
            this.Closing += new System.ComponentModel.CancelEventHandler(InTablePopup_Closing);
		}

		public FrameworkElement ParentElement { get; private set; }

        #region Events

        void InTablePopup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The flag is never cleared, so a single notification is enough to queue a compile on
            // close.
            this.IsViewModelChanged = true;
        }

        void InTablePopup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is not cancelled here; the compile is only queued and the window still
            // closes.
            if (this.IsViewModelChanged)
            {
                this.vm.QueueCompile(this.vm.Config.BaseClassLanguage);
            }
        }

        #endregion


	}
}
