using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;

namespace Alrora.Device
{
    /// <summary>Asks for a web service address and generates the client code of its service contract.</summary>
    public class AddServiceReference : Window
    {
        public AddServiceReference(ObservableCollection<AssemblyFile> references, Language language)
        {
            var vm = new AddServiceReferenceVm(references, language);
            DataContext = vm;
            Title = "Add Service Reference";
            Width = 520;
            SizeToContent = SizeToContent.Height;
            var uri = new TextBox { Margin = new Thickness(4) };
            uri.SetBinding(TextBox.TextProperty, new Binding("ServiceUri") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            var name = new TextBox { Margin = new Thickness(4) };
            name.SetBinding(TextBox.TextProperty, new Binding("ReferenceName") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            var ok = new Button { Content = "OK", IsDefault = true, Width = 70, Margin = new Thickness(4) };
            ok.Click += (s, e) =>
            {
                try
                {
                    vm.Generate();
                    DialogResult = true;
                }
                catch (Exception ex)
                {
                    MessageDialog.Show(ex.GetExceptionChain(), "Service Reference", true, MessageDialogStyle.Ok);
                }
            };
            var cancel = new Button { Content = "Cancel", IsCancel = true, Width = 70, Margin = new Thickness(4) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new Label { Content = "Service address (metadata):" });
            panel.Children.Add(uri);
            panel.Children.Add(new Label { Content = "Reference name:" });
            panel.Children.Add(name);
            panel.Children.Add(buttons);
            Content = panel;
        }
    }

    /// <summary>The service address and name the user gives, and the client code generated from the service's metadata.</summary>
    public class AddServiceReferenceVm : NotifyBase
    {
        private readonly ObservableCollection<AssemblyFile> references;
        private readonly Language language;
        private CodeFile serviceToRefresh;

        public AddServiceReferenceVm(ObservableCollection<AssemblyFile> references, Language language)
        {
            this.references = references;
            this.language = language;
        }

        public string ServiceUri { get; set; }

        public string ReferenceName { get; set; } = "ServiceReference";

        /// <summary>The service code file being refreshed; its address and name are the defaults.</summary>
        public CodeFile ServiceToRefresh
        {
            get { return serviceToRefresh; }
            set
            {
                serviceToRefresh = value;
                if (value != null)
                {
                    ServiceUri = value.ServiceUri;
                    ReferenceName = value.CodeFileName;
                }
            }
        }

        public string ServiceReferenceCode { get; private set; }

        /// <summary>Reads the service's metadata and generates its client code; the code needs the service model assemblies, which are referenced.</summary>
        public void Generate()
        {
            ServiceReferenceCode = new WebserviceReferenceGenerator().GenerateServiceReferenceCode(ServiceUri, language);
            foreach (var assembly in new[] { typeof(System.ServiceModel.ChannelFactory).Assembly, typeof(System.Runtime.Serialization.DataContractAttribute).Assembly })
            {
                var name = assembly.FullName;
                if (references.All(r => r.AssemblyNameString != name))
                    references.Add(new AssemblyFile { Include = true, AssemblyNameString = name, IsGac = true });
            }
        }
    }
}
