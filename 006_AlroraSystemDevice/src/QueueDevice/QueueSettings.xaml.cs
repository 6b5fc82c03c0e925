namespace Alrora.SystemDevice.QueueDevice
{
  using System;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using Alrora.Core;
  using Alrora.Share;

  public class QueueSettings : WindowBase, System.Windows.Markup.IComponentConnector
  {
    private readonly QueueDeviceViewModel _vm;
    private bool _largerWidth;
    private Button _ownerButton;
    private RelayCommand _changeRepositoryMessageRetention;
    internal CheckBox IsSynchronousQueue;
    internal PopupWindowHelper PopupHelper;
    private bool _isInitialized;
    private QueueDeviceConfiguration _config;

    public QueueSettings(QueueDeviceViewModel vm, Button ownerButton)
    {
      InitializeComponent();
      Top = -999999;
      try { if (Application.Current != null) Owner = Application.Current.MainWindow; }
      catch { }
      _vm = vm;
      OwnerButton = ownerButton;
      PopupHelper.ParentElement = ownerButton;
      Config = vm.Config;
      DataContext = this;
      RefreshMessageRetention();
    }

    public Button OwnerButton
    {
      get { return _ownerButton; }
      internal set
      {
        if (!(Equals(_ownerButton, value)))
        {
          _ownerButton = value;
          RaisePropertyChanged("OwnerButton");
        }
      }
    }

    public QueueDeviceConfiguration Config
    {
      get { return _config; }
      internal set { _config = value; }
    }

    public QueueDeviceViewModel ParentVm
    {
      get { return _vm; }
    }

    private void RefreshMessageRetention()
    {
      Task task = new Task(GetRepositoryMessageRetentionInDays);
      task.ContinueWith(QueryMessageRetentionCompleted, TaskContinuationOptions.OnlyOnFaulted);
      task.Start();
    }

    public ICommand ChangeRepositoryMessageRetention
    {
      get
      {
        return _changeRepositoryMessageRetention ??
               (_changeRepositoryMessageRetention =
                 new RelayCommand(UpdateRepositoryMessageRetention, _ => true));
      }
    }

    private void AddItem()
    {
    }

    private void SetMessageRetentionInDays()
    {
      try
      {
        IProxyHost proxyHost = ServiceProvider.GetInstance<IProxyHost>();
        if (proxyHost == null) throw new Exception("Couldn't get instance of IProxyHost. Ensure the service is registered.");
        if (_vm.MessageRetentionInDays == 0) return;
        proxyHost.UpdateRepositoryMessageRetentionInDays(_vm.DeviceUIParams.DeviceKey, _vm.MessageRetentionInDays);
        _vm.IsDefaultMessageRetention = false;
        if (_vm.MessageRetentionInDays != null)
          return;
        _largerWidth = false;
        RefreshMessageRetention();
      }
      catch (Exception e)
      {
        base.DisplayErrorDialog(e);
      }
    }

    private void MessageRetentionATextBox_OnTextChanged(object sender, TextChangedEventArgs e)
    {
      if (!_largerWidth)
        return;
      SetMessageRetentionInDays();
    }

    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode()]
    public void InitializeComponent()
    {
      if (_isInitialized) return;
      _isInitialized = true;
      System.Uri resourceLocater = new System.Uri("/Alrora.System.Device;component/queuedevice/queuesettings.xaml", System.UriKind.Relative);
      System.Windows.Application.LoadComponent(this, resourceLocater);
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
      switch (connectionId)
      {
        case 1:
          this.IsSynchronousQueue = ((System.Windows.Controls.CheckBox)(target));
          return;
        case 2:
          ((System.Windows.Controls.TextBox)(target)).TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.MessageRetentionATextBox_OnTextChanged);
          return;

        case 3:
          this.PopupHelper = ((Alrora.Core.PopupWindowHelper)(target));
          return;
      }
      this._isInitialized = true;
    }

    private void GetRepositoryMessageRetentionInDays()
    {
      bool isDefaultValue = false;
      IProxyHost proxyHost = ServiceProvider.GetInstance<IProxyHost>();
      if (proxyHost == null) throw new Exception("Couldn't get instance of IProxyHost. Ensure " + "the service is registered.");
      _vm.InheritedMessageRetentionInDays = proxyHost.GetRepositoryMessageRetentionInDays(_vm.DeviceUIParams.DeviceKey, ref isDefaultValue);
      _vm.IsDefaultMessageRetention = isDefaultValue;
      if (!isDefaultValue)
        _vm.MessageRetentionInDays = _vm.InheritedMessageRetentionInDays;
      else
        _vm.MessageRetentionInDays = null;
      _largerWidth = true;
    }

    private void QueryMessageRetentionCompleted(Task exception)
    {
      if (exception.Exception != null)
        _vm.LogWriter.ErrorFormat(5506,
          "Failed to load the queue message retention value: {0}",exception.Exception.Flatten().GetExceptionChain(false));
    }

    private void UpdateRepositoryMessageRetention(object obj)
    {
      AddItem();
    }
  }
}
