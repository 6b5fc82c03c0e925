/*
 * Edits a JSON configuration in a syntax editor whose long regions can be shown collapsed.
 * SetConfiguration passes the text through the collapsed-region provider into Configuration, the
 * property the window binds to and the editor shows. GetConfiguration inflates that text back into
 * its full form. The document is read-only unless the main window's view model is in admin mode,
 * which Ctrl+Alt+Shift+A toggles. Update_Config closes with DialogResult true, and Cancel_Config
 * closes without setting it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrora.Core;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;
using Alrora.Device;
using Alrora.MessageViewers;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Alrora.MessageViewers;
using System.Text;
using Alrora.Core;
using Alrora.MessageViewers;
using ActiproSoftware.Text.Tagging.Implementation;
using Alrora.Device;

namespace Alrora.Client
{
    [ExcludeFromCodeCoverage]
    public partial class RawJsonEditor : WindowBase, ICollapsedRegion
    {
        readonly CollapsedRegionProvider m_CollapsedRegionProvider;
        string m_Configuration;
        RelayCommand m_ShowSearchDialogCommand;

        public RawJsonEditor(string config)
        {
            InitializeComponent();
            DataContext = this;
            // Stores this window in the document's properties under ICollapsedRegion, so code that
            // holds only the document can reach CollapsedRegions.
            JsonEditor.Document.Properties.Add(typeof(ICollapsedRegion), this);
            JsonEditor.Document.Language.RegisterService(new TextViewTaggerProvider<CollapsedRegionHighlighter>(typeof(CollapsedRegionHighlighter)));
            // The provider must exist before SetConfiguration on the next line, because
            // SetConfiguration calls it.
            m_CollapsedRegionProvider = new CollapsedRegionProvider(500, JsonEditor);
            SetConfiguration(config);
            // If the main window cannot be set as owner, the exception is swallowed and the window
            // opens with no owner.
            try
            {
                this.Owner = Application.Current.MainWindow;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch{}

            // Keeps read-only in step with admin mode for as long as the window is open, including
            // toggles made from other windows.
            MainWindowVm.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "IsInAdminMode")
                {
                     JsonEditor.Document.IsReadOnly = !MainWindowVm.IsInAdminMode;
                }
            };

            // After loading, the search button's DataContext is set to this window so that it can
            // reach ShowSearchDialogCommand, and read-only is set from the current admin mode.
            Loaded += (o, e) =>
            {
                var searchButton = WPFHelpers.FindVisualChild<Button>(this, "SearchButton");
                if (searchButton != null)
                    searchButton.DataContext = this;
                JsonEditor.Document.IsReadOnly = !MainWindowVm.IsInAdminMode;
               
            };
        }

        public List<CollapsedRegion> CollapsedRegions
        {
            get { return m_CollapsedRegionProvider.CollapsedRegions; }
        }

        /// <summary>
        /// The cast fails if the main window's DataContext is not a MainWindowVm.
        /// </summary>
        public MainWindowVm MainWindowVm
        {get
            {
            return (MainWindowVm) Application.Current.MainWindow.DataContext;
        }}

        public string GetConfiguration()
        {
            // Reverses the collapsing done in SetConfiguration, so callers get the full text, not
            // the collapsed display form.
            return m_CollapsedRegionProvider.Inflate(new StringBuilder(Configuration), null).ToString();
        }

        public void SetConfiguration(string config)
        {
            Configuration = m_CollapsedRegionProvider.Collapse(new StringBuilder(config), null).ToString();
        }


        public string Configuration
        {
            get
            {
                return this.m_Configuration;
            }
            set
            {
                // PropertyChanged is raised only when the text actually changes.
                if (this.m_Configuration != value)
                {
                    this.m_Configuration = value;
                    this.RaisePropertyChanged("Configuration");
                }
            }
        }    

        void Cancel_Config(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void Update_Config(object sender, RoutedEventArgs e)
        {
            // When the window is shown with ShowDialog, the caller gets true here and should then
            // call GetConfiguration; after Cancel_Config it gets false.
            this.DialogResult = true;
            this.Close();
        }
        public ICommand ShowSearchDialogCommand
        {
            get
            {
                // Created on first use and reused after that; the command parameter must be the
                // SyntaxEditor itself, and the command can always execute.
                return m_ShowSearchDialogCommand ?? (m_ShowSearchDialogCommand = new RelayCommand(p => SyntaxEditorSearchProvider.ToggleSearchDialog((ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor) p), 
                    p => true));
            }
        }

       

        private void RawJsonEditor_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only the left Ctrl, Alt and Shift keys count, because just those keys are checked.
            if(Keyboard.IsKeyDown(Key.A) && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.LeftShift))
            {
                MainWindowVm.IsInAdminMode =!MainWindowVm.IsInAdminMode;
                e.Handled = true;
            }
        }
    }
}
