using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Text;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.Device.TransformDevice
{
    /// <summary>A function offered as a button in the Field Functions list of the Transform device.</summary>
    public class Function
    {
        public string Name { get; set; }

        /// <summary>Text put before the name when the function is inserted.</summary>
        public string Prefix { get; set; }
    }

    /// <summary>
    /// View model of the Transform device settings: the transforms, the custom code they compile
    /// into (edited in the base functions window), the in/map tables, and a step-by-step run of
    /// the transforms on the device's test message.
    /// </summary>
    public class TransformViewModel : ViewModelBase
    {
        private readonly TransformDeviceConfiguration _config;
        private readonly IDeviceUIParams _deviceUIParams;
        private CustomCodeControlViewModel _customCodeControlViewModel;
        private CustomCodeControl _customCodeControl;
        private Transform _selectedTransform;
        private InTable _selectedInTable;
        private MapTable _selectedMapTable;
        private RelayCommand _showBaseFunctionsCommand;
        private RelayCommand _stepNextCommand;
        private bool _isVisible;

        public TransformViewModel(TransformDeviceConfiguration config, IDeviceUIParams deviceUIParams)
        {
            _config = config;
            _deviceUIParams = deviceUIParams;
            _config.MergeConfigWithBoilerPlate();
            FieldFunctions = typeof(SnippetBase).GetMethods().Where(m => m.DeclaringType == typeof(SnippetBase) && !m.IsSpecialName && !m.IsVirtual && m.Name != "Initialize")
                .Select(m => new Function { Name = string.Format("{0}({1})", m.Name, string.Join(", ", m.GetParameters().Select(p => p.Name))), Prefix = string.Empty })
                .ToList();
        }

        public TransformDeviceConfiguration Config => _config;

        public TransformDeviceConfiguration DeviceConfiguration => _config;

        public IDeviceUIParams DeviceUIParams => _deviceUIParams;

        public List<Function> FieldFunctions { get; private set; }

        /// <summary>The category of functions shown first.</summary>
        public string DefaultSelectedFunctionsCategory { get; set; }

        public CustomCodeControlViewModel CustomCodeControlViewModel
        {
            get
            {
                return _customCodeControlViewModel ?? (_customCodeControlViewModel = new CustomCodeControlViewModel(_config.BaseClassCode, _deviceUIParams, false, null, null, false, true, "Alrora.Device.TransformCode", typeof(SnippetBase)));
            }
        }

        public CustomCodeControl CustomCodeControl
        {
            get { return _customCodeControl ?? (_customCodeControl = new CustomCodeControl(CustomCodeControlViewModel)); }
        }

        /// <summary>The window showing the custom code, while it is open.</summary>
        public Window CodeEditor { get; private set; }

        public bool IsCodeEditorWindowOpen => CodeEditor != null && CodeEditor.IsVisible;

        public bool IsVisible
        {
            get { return _isVisible; }
            set { if (_isVisible != value) { _isVisible = value; RaisePropertyChanged("IsVisible"); } }
        }

        /// <summary>Set while a declined language change is being put back.</summary>
        public bool IsLanguageReverting { get; set; }

        public Transform SelectedTransform
        {
            get { return _selectedTransform; }
            set { if (_selectedTransform != value) { _selectedTransform = value; RaisePropertyChanged("SelectedTransform"); } }
        }

        public InTable SelectedInTable
        {
            get { return _selectedInTable; }
            set { if (_selectedInTable != value) { _selectedInTable = value; RaisePropertyChanged("SelectedInTable"); } }
        }

        public MapTable SelectedMapTable
        {
            get { return _selectedMapTable; }
            set { if (_selectedMapTable != value) { _selectedMapTable = value; RaisePropertyChanged("SelectedMapTable"); } }
        }

        /// <summary>Marks the end of a snippet inside its generated method.</summary>
        public string EndTag => "//{end}";

        /// <summary>Characters between the snippet and the end tag (the line break).</summary>
        public int EndTagExtraChars => 1;

        /// <summary>Names completion offers in a snippet besides the language's own.</summary>
        public List<string> LocalMembers { get; } = new List<string> { "Message", "HL7", "MessageContext", "InTable", "MapTable" };

        public ISyntaxLanguage TransformLanguage => CustomCodeControlViewModel.EditorLanguage;

        /// <summary>The user code of a new device.</summary>
        public virtual string PrimaryClassCode => _config.BaseClassDefaultUserCode;

        /// <summary>The expression a new transform starts with.</summary>
        public virtual string DefaultExpression => "Message";

        public ICommand ShowBaseFunctionsCommand
        {
            get { return _showBaseFunctionsCommand ?? (_showBaseFunctionsCommand = new RelayCommand(o => ShowCodeWindow(), o => true)); }
        }

        /// <summary>Runs the transforms on the test message up to the next one.</summary>
        public ICommand StepNextCommand
        {
            get
            {
                return _stepNextCommand ?? (_stepNextCommand = new RelayCommand(o =>
                {
                    var ordered = _config.Transforms.OrderBy(t => t.Index).ToList();
                    int next = SelectedTransform == null ? 0 : ordered.IndexOf(SelectedTransform) + 1;
                    SelectedTransform = next < ordered.Count ? ordered[next] : null;
                }, o => _config.Transforms.Any()));
            }
        }

        /// <summary>Adds a transform at the end, with the expression given (the default one when null).</summary>
        public void AddTransform(object expression)
        {
            var transform = new Transform
            {
                TransformId = "t" + Guid.NewGuid().ToString("N"),
                Index = _config.Transforms.Count,
                IsEnabled = true,
                Condition = "true",
                Expression = expression as string ?? DefaultExpression,
                Name = string.Format("Transform {0}", _config.Transforms.Count + 1)
            };
            _config.Transforms.Add(transform);
            _config.MergeConfigWithBoilerPlate();
            SelectedTransform = transform;
            QueueCompile(_config.BaseClassLanguage);
        }

        /// <summary>Regenerates the internal code that calls the transforms in order.</summary>
        public void CreateQClass()
        {
            _config.MergeConfigWithBoilerPlate();
        }

        public void QueueCompile(Language language)
        {
            CustomCodeControlViewModel.QueueCompile(1000);
        }

        /// <summary>Makes the code language of the editors follow the configuration.</summary>
        public void SetLanguage(bool recompile)
        {
            if (CustomCodeControlViewModel.Config.Language != _config.BaseClassLanguage)
            {
                CustomCodeControlViewModel.ChangeLanguage(_config.BaseClassLanguage);
            }
            if (recompile) QueueCompile(_config.BaseClassLanguage);
        }

        /// <summary>Switches between C# and VB; the device code goes back to its default.</summary>
        public virtual void ToggleCodeLanguage()
        {
            if (MessageBox.Show("Changing the target language resets the device code to its default. Continue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }
            _config.BaseClassLanguage = _config.BaseClassLanguage == Language.CSharp ? Language.VisualBasic : Language.CSharp;
            _config.BaseClassCode.CodeFiles.Clear();
            _config.MergeConfigWithBoilerPlate();
            SetLanguage(true);
            _config.Transforms.ForEach(t => t.ResetUIs());
        }

        /// <summary>Adds what the test run of the custom code needs to its device context.</summary>
        public virtual void SetDeviceContext(Dictionary<string, object> deviceContext)
        {
        }

        public void ShowCodeWindow()
        {
            if (CodeEditor == null || !CodeEditor.IsLoaded)
            {
                CodeEditor = new BaseFunctionsEditor(this) { Owner = Application.Current.MainWindow };
            }
            CodeEditor.Show();
            CodeEditor.Activate();
        }

        public void HideCodeWindow()
        {
            CodeEditor?.Hide();
        }
    }
}
