/*
 * Edits an XSLT device's list of transforms and namespace entries, and previews the active
 * transform against the message in the input viewer. A change to the input message or to a
 * relevant transform property calls RunXSLTForUI. That method parses the input on the calling
 * thread, transforms it on the thread pool, and dispatches either the text or the exception back
 * to the output viewer. Property-change handling keeps at most one transform marked active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Alrora.Core;
using Alrora.MessageViewers;

namespace Alrora.Device.XSLTransformDevice
{
	public class XSLTransformDeviceViewModel : ViewModelBase
	{
		private readonly XSLTransformDeviceConfiguration configuration;
		private readonly IDeviceUIParams uiParams;
		private XSLTransform selectedTransform;
		private XSLTransformNamespace selectedNamespace;

		private RelayCommand addTransformCommand;
		private RelayCommand removeTransformCommand;
		private RelayCommand addNamespaceCommand;
		private RelayCommand removeNamespaceCommand;
		private InOutViewerProvider inOutViewers;

		/// <summary>
		/// Starts with the first active transform selected, and subscribes to member changes so
		/// that edits to any transform refresh the preview.
		/// </summary>
		public XSLTransformDeviceViewModel(XSLTransformDeviceConfiguration config, IDeviceUIParams deviceUIParams)
		{
			configuration = config;
			uiParams = deviceUIParams;
			SelectedTransform = Config.Transforms.FirstOrDefault(e => e.IsActiveTransform);
			config.Transforms.MemberPropertyChanged += OnTransformPropertyChanged;
		}

		/// <summary>
		/// Returns quietly when there is no input. An XmlDocument input is reused; other input is
		/// parsed from ToString(). A parse failure is shown as the output instead of being thrown.
		/// </summary>
		public void RunXSLTForUI()
		{
			if (InOutViewers.InMessage == null) return;
			var document = InOutViewers.InMessage as XmlDocument ?? new XmlDocument();
			try
			{
				// Empty OuterXml means the document is new and unloaded, so the text form is
				// parsed into it.
				if (string.IsNullOrWhiteSpace(document.OuterXml)) document.LoadXml(InOutViewers.InMessage.ToString());
			}
			catch (XmlException ex)
			{
				InOutViewers.OutMessage = ex;
				return;
			}
			// The transform runs off the calling thread. Both the success and failure paths set
			// OutMessage only through DispatchBackground.
			Task.Run(() =>
			{
				try
				{
					// Looks up the transform with the active flag at run time, not
					// SelectedTransform, so the preview follows the checkbox and not the list
					// selection.
					var transform = Config.Transforms.FirstOrDefault(e => e.IsActiveTransform);
					if (transform == null) throw new Exception("No active XSLT found. Click the checkbox beside the XSLT you wish to use");
					if (Config.Namespaces.Count > 0)
					{
						var manager = new XmlNamespaceManager(document.NameTable);
						Config.Namespaces.ForEach(e => { manager.AddNamespace(e.Prefix, e.NamespaceUri); });
					}
					var stringWriter = new System.IO.StringWriter();
					var xpathDoc = document.CreateNavigator();
					var xmlTextWriter = new XmlTextWriter(stringWriter);
					transform.CompiledTransform.Transform(xpathDoc, null, xmlTextWriter);
					// The StringWriter's buffer holds the complete output once Transform has
					// returned.
					DispatchBackground(() => { InOutViewers.OutMessage = stringWriter.GetStringBuilder().ToString(); });
				}
				catch (Exception ex)
				{
					DispatchBackground(() =>
					{
						InOutViewers.OutMessage = ex;
					});
				}
			});
		}

		public XSLTransformDeviceConfiguration Config
		{
			get { return configuration; }
		}

		public XSLTransform SelectedTransform
		{
			get { return selectedTransform; }
			set
			{
				// Assigning the same instance raises no change notification.
				if (selectedTransform == value) return;
				selectedTransform = value;
				RaisePropertyChanged("SelectedTransform");
			}
		}

		public XSLTransformNamespace SelectedNamespace
		{
			get { return selectedNamespace; }
			set
			{
				if (selectedNamespace == value) return;
				selectedNamespace = value;
				RaisePropertyChanged("SelectedNamespace");
			}
		}

		public System.Windows.Input.ICommand AddTransformCommand
		{
			get
			{
				// Built once on first access and cached, as the other commands are.
				return addTransformCommand ?? (addTransformCommand = new RelayCommand(e =>
				{
					// The new transform is marked active only when no other one is, so adding one
					// never creates a second active transform.
					var transform = new XSLTransform { Name = "New XSLT", IsActiveTransform = !Config.Transforms.Any(e2 => e2.IsActiveTransform) };
					Config.Transforms.Add(transform);
				}, e => true));
			}
		}

		public System.Windows.Input.ICommand RemoveTransformCommand
		{
			get
			{
				return removeTransformCommand ?? (removeTransformCommand = new RelayCommand(e =>
				{
					// A No answer or a dismissed dialog cancels, because anything other than true
					// returns.
					var result = MessageDialog.ShowFormat("Remove XSLT?", false, MessageDialogStyle.YesNo, "Remove {0}?", SelectedTransform.Name);
					if (result != true) return;
					Config.Transforms.Remove(SelectedTransform);
				}, e => SelectedTransform != null));
			}
		}

		public System.Windows.Input.ICommand AddNamespaceCommand
		{
			get
			{
				return addNamespaceCommand ?? (addNamespaceCommand = new RelayCommand(e =>
				{
					var namespaceEntry = new XSLTransformNamespace();
					Config.Namespaces.Add(namespaceEntry);
					// Selects the new entry so that it can be edited at once.
					SelectedNamespace = namespaceEntry;
				}, e => true));
			}
		}

		public System.Windows.Input.ICommand RemoveNamespaceCommand
		{
			get
			{
				return removeNamespaceCommand ?? (removeNamespaceCommand = new RelayCommand(e =>
				{
					var result = MessageDialog.ShowFormat("Remove Namespace?", false, MessageDialogStyle.YesNo, "Remove {0}?", SelectedNamespace.NamespaceUri);
					if (result != true) return;
					Config.Namespaces.Remove(SelectedNamespace);
				}, e => SelectedNamespace != null));
			}
		}

		public InOutViewerProvider InOutViewers
		{
			get
			{
				// Created lazily on first access. The handler re-runs the preview only when the
				// input viewer's message changes, so writing OutMessage does not retrigger it.
				if (inOutViewers == null)
				{
					inOutViewers = new InOutViewerProvider(new XMLViewer(), new TextViewer(), uiParams, true) {IsMessageNavigationEnabled = true};
					inOutViewers.MessageChanged += (e1, e2) =>
					{
						if (e2.Viewer != InOutViewers.InViewer) return;
						RunXSLTForUI();
					};
				}
				return inOutViewers;
			}
		}

		public IDeviceUIParams DeviceUIParams
		{
			get { return uiParams; }
		}

		/// <summary>
		/// When a transform becomes active, every other one is cleared. For example, if A is active
		/// and the user checks B, A is set to false, B stays active, and the preview re-runs with
		/// B. Unchecking also re-runs the preview, which then reports that no XSLT is active.
		/// </summary>
		private void OnTransformPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsActiveTransform")
			{
				var current = (XSLTransform)sender;
				if (current.IsActiveTransform)
				{
					Config.Transforms.Where(e1 => e1 != current).ForEach(e1 => { e1.IsActiveTransform = false; });
				}
				RunXSLTForUI();
				return;
			}
			// These other properties change the transform's output, so they refresh the preview
			// too. All other property names are ignored.
			if (e.PropertyName == "Transform" || e.PropertyName == "Namespaces" || e.PropertyName == "Prefix" || e.PropertyName == "NamespaceUri")
			{
				RunXSLTForUI();
			}
		}
	}
}
