/*
 * Dialog that lists the machine's registered ADO.NET provider factories and exposes a lazily
 * created DatabaseConnectionParameters object; it binds to itself, and only OK sets DialogResult
 * to true.
 */
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Windows;
using Alrora.Core;

namespace Alrora.Device
{
	/// <summary>
	/// Interaction logic for AddConnection.xaml
	/// </summary>
	public partial class AddConnection : Window
	{
    private IDeviceUIParams _deviceUIParams;

		private ObservableCollection<string> _providers;

		public AddConnection()
		{
			InitializeComponent();
			// Bindings in the XAML resolve against this window's own properties, such as Providers
			// and ConnectionParameters.
			this.DataContext = this;
			foreach (System.Data.DataRow r in DbProviderFactories.GetFactoryClasses().Rows)
			{
				// Column 2 of the factory-classes table is the invariant name, so an entry reads
				// like "provider=System.Data.SqlClient".
				Providers.Add("provider=" + r[2].ToString());
			}
		}

    public AddConnection(IDeviceUIParams deviceUIParams)
      : this()
    {
      _deviceUIParams = deviceUIParams;
    }

		public ObservableCollection<string> Providers
		{
			get
			{
				if (_providers == null)
				{
					_providers = new ObservableCollection<string>();
				}
				return _providers;
			}
		}

		private DatabaseConnectionParameters _dcp;
		public DatabaseConnectionParameters ConnectionParameters
		{
			get
			{
				if(_dcp == null)
				{
					_dcp = new DatabaseConnectionParameters();
				}
				return _dcp;
			}
		}

    public IDeviceUIParams DeviceUIParameters
    {
      get { return _deviceUIParams; }
    }
    
		private void Cancel_Clicked(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void Ok_Clicked(object sender, RoutedEventArgs e)
		{
			// Cancel leaves DialogResult unset, so a caller of ShowDialog gets true only from
			// here.
			this.DialogResult = true;
			this.Close();
		}
	}
}
