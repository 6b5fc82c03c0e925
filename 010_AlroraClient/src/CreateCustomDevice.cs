/*
 * Dialog that creates a Visual Studio solution for a custom device. It binds its own properties as
 * the data context, prompts for a destination folder, and validates the inputs through CanCreate,
 * which also sets the status text. CreateCommand runs CreateSolution, which checks the folder,
 * builds an empty project directory and hands generation to VsAutomation on a background task.
 * IsRunning is the shared guard: while generation runs it blocks closing, cancelling and a second
 * create. The task's continuation resets IsRunning before it reports success or failure through
 * the dispatcher.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Microsoft.Win32;
using Alrora.Share;
using Alrora.Core;
using Alrora.Share.Entity;
using Alrora.Device;
using Forms = System.Windows.Forms;
using System.Threading.Tasks;
using NLog;


namespace Alrora.Client
{
   /// <summary>
   /// Interaction logic for CreateCustomDevice.xaml
   /// </summary>
   public partial class CreateCustomDevice : WindowBase
   {
      /// <summary>
      /// Optional; when null, CreateSolution passes null lists for code files, templates,
      /// references and resources, and picks Visual Basic as the language.
      /// </summary>
      private readonly WPFCustomCodeControlConfiguration m_CustomCodeControlConfiguration;
      private string m_Status;
      private string m_SolutionFolder;
      /// <summary>
      /// Backing field of IsValid; it starts true until CanCreate first finds a problem.
      /// </summary>
      private bool m_IsValue = true;
      private string m_IconFile;
      /// <summary>
      /// The DeviceName setter strips these characters before CleanFileName runs.
      /// </summary>
      private readonly Char[] m_InvalidProjectChars = { '/', '?', ':', '&', '\\', '*', '"', '<', '>', '|', '#', '%', '/' };
      private string m_DeviceName = "";
      /// <summary>
      /// Default description passed to the generated project unless the user edits it.
      /// </summary>
      private string m_DeviceDescription = "Provides some custom functionality...";

      /// <summary>
      /// Creates a new instance.
      /// </summary>
      public CreateCustomDevice(WPFCustomCodeControlConfiguration customCodeControlConfiguration = null)
      {
         InitializeComponent();
         DataContext = this;

         if (Application.Current != null)
         {
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
         }

         // Closing is cancelled while IsRunning is true, so the window stays open during
         // generation; the success path clears IsRunning before it calls Close.
         Closing += (o, e) =>
         {
            if (IsRunning)
            {
               e.Cancel = true;
            }
         };

         m_CustomCodeControlConfiguration = customCodeControlConfiguration;

         // The folder prompt goes through DispatchAsync instead of running inline in the
         // constructor; a cancelled prompt leaves SolutionFolder null, and CanCreate then reports
         // the folder missing.
         DispatchAsync(() => GetSolutionFolder(null, null));
      }

      /// <summary>
      /// Has a routed event handler signature, so it can serve as a click handler as well as being
      /// called by the constructor with null arguments; it does nothing when there is no
      /// Application.Current.
      /// </summary>
      private void GetSolutionFolder(object sender, RoutedEventArgs e)
      {
         if (Application.Current == null)
         {
            return;
         }

         var fbd = new Forms.FolderBrowserDialog { Description = "Select the folder in which to create the Visual Studio project:" };
         if (fbd.ShowDialog(Application.Current.MainWindow as Forms.IWin32Window) == Forms.DialogResult.OK)
         {
            SolutionFolder = fbd.SelectedPath;
         }
      }

      /// <summary>
      /// Validation failures throw inside the try, so the catch resets the cursor and IsRunning and
      /// shows the message; once the task has started, cleanup moves to the continuation, which
      /// runs whether generation succeeds or fails.
      /// </summary>
      private void CreateSolution()
      {
         try
         {
            Mouse.OverrideCursor = Cursors.Wait;
            IsRunning = true;
            if (String.IsNullOrWhiteSpace(SolutionFolder))
            {
               throw new Exception("No Solution Folder Specified.");
            }

            if (String.IsNullOrWhiteSpace(DeviceName))
            {
               throw new Exception("No Device Name Specified.");
            }

            // Spaces are removed only from the folder name: SolutionFolder C:\Dev with DeviceName
            // My Device gives the folder C:\Dev\MyDevice and the solution file C:\Dev\MyDevice\My
            // Device.sln.
            string solDir = SolutionFolder + "\\" + DeviceName.Replace(" ", "");
            if (!Directory.Exists(solDir))
            {
               Directory.CreateDirectory(solDir);
            }

            // Only files directly inside the folder count; an existing folder that holds nothing
            // but subfolders passes this check.
            if (Directory.GetFiles(solDir).Any())
            {
               throw new Exception(String.Format("The destination folder {0} is not empty. The Visual Studio project requires an empty destination folder to continue.", solDir));
            }

            var solutionFile = Path.Combine(solDir, DeviceName + ".sln");

            List<CodeFile> codeFiles = null;
            List<CodeFile> templates = null;
            List<AssemblyFile> references = null;
            List<AssemblyFile> resources = null;
            // ToList copies the configuration collections into new lists on the calling thread, so
            // the background task works on these lists rather than enumerating the configuration
            // itself.
            if (m_CustomCodeControlConfiguration != null)
            {
               codeFiles = m_CustomCodeControlConfiguration.CodeFiles.ToList();
               templates = m_CustomCodeControlConfiguration.Templates.ToList();
               references = m_CustomCodeControlConfiguration.References.ToList();
               resources = m_CustomCodeControlConfiguration.Resources.ToList();
            }
            Task.Run(() =>
            {
               // UnRegisterFilter runs before generation and again in the continuation, whatever
               // the outcome.
               VsAutomation.UnRegisterFilter();
               // UpdateStatus is passed in as the progress callback; it hands each message to
               // Dispatch before Status is set.
               VsAutomation.GenerateCustomDeviceProject(
                  solutionFile, DeviceName, DeviceDescription, IconFile,
                  m_CustomCodeControlConfiguration == null ? Share.Language.VisualBasic : m_CustomCodeControlConfiguration.Language, UpdateStatus,
                  codeFiles, references, resources, templates);
            }).ContinueWith(r =>
            {
               VsAutomation.UnRegisterFilter();
               // IsRunning is cleared before the result is reported, so the Closing handler lets
               // the Close at the end of the success path go through.
               IsRunning = false;
               if (r.Exception != null)
               {
                  // Flatten merges nested AggregateExceptions, so the InnerException check in
                  // HandleException sees the first real failure rather than a wrapper.
                  HandleException(r.Exception.Flatten());
               }
               else
               {
                  DispatchBackground(() =>
                  {
                     Mouse.OverrideCursor = null;
                     if (MessageBox.Show("Solution successfully created. Open now?", "Open Solution?", MessageBoxButton.YesNo,
                         MessageBoxImage.Question) == MessageBoxResult.Yes)
                     {
                        // This is the path of the created solution file, spaces included.
                        Process.Start(new ProcessStartInfo
                        {
                           UseShellExecute = true,
                           FileName = solutionFile
                        });
                     }
                     // The dialog closes after the question whichever answer is chosen.
                     Close();
                  });
               }
            });
         }
         catch (Exception exc)
         {
            Mouse.OverrideCursor = null;
            IsRunning = false;
            HandleException(exc);
         }
      }

      /// <summary>
      /// Runs its UI work through DispatchBackground, so it can be called from the task
      /// continuation as well as from the catch block. An elevation message in the inner exception
      /// gets its own prompt, and anything else shows the full exception text; in both cases Status
      /// receives the exception chain.
      /// </summary>
      private void HandleException(Exception ex)
      {
         DispatchBackground(() =>
         {
            Mouse.OverrideCursor = null;
            if (ex.InnerException != null && ex.InnerException.Message.Contains("The requested operation requires elevation"))
            {
               MessageDialog.Show("Project creation requires elevated trust. Please restart the client application using \"Run as Administrator\".", "Elevation Required", false, MessageDialogStyle.Ok);
            }
            else
            {
               MessageDialog.Show(string.Format("Project creation failed: {0}", ex), "Operation Failed", false, MessageDialogStyle.Ok);
            }
            Status = ex.GetExceptionChain();
         });
      }

      private void UpdateStatus(string status)
      {
         Dispatch(() => Status = status);
      }

      /// <summary>
      /// Gets or sets the status message string.
      /// </summary>
      public string Status
      {
         get { return m_Status; }
         set { if (m_Status != value) { m_Status = value; RaisePropertyChanged("Status"); } }
      }

      /// <summary>
      /// Gets or sets the validity of the current input.
      /// </summary>
      public bool IsValid
      {
         get { return m_IsValue; }
         set { if (m_IsValue != value) { m_IsValue = value; RaisePropertyChanged("IsValid"); } }
      }

      /// <summary>
      /// Gets or sets the destination directory string.
      /// </summary>
      public string SolutionFolder
      {
         get { return m_SolutionFolder; }
         set { if (m_SolutionFolder != value) { m_SolutionFolder = value; RaisePropertyChanged("SolutionFolder"); } }
      }

      /// <summary>
      /// Gets or sets the device name string.
      /// </summary>
      public string DeviceName
      {
         get { return m_DeviceName; }
         set
         {
            if (m_DeviceName != value)
            {
               // The value must not be null, since Trim is called on it. The stored name is the
               // result of Trim, ExceptChars with m_InvalidProjectChars and CleanFileName, so it
               // can differ from what was typed, and the binding receives the changed text.
               m_DeviceName = value.Trim().ExceptChars(m_InvalidProjectChars).CleanFileName();
               RaisePropertyChanged("DeviceName");
            }
         }
      }

      /// <summary>
      /// Gets or sets the device description string.
      /// </summary>
      public string DeviceDescription
      {
         get { return m_DeviceDescription; }
         set { if (m_DeviceDescription != value) { m_DeviceDescription = value; RaisePropertyChanged("DeviceDescription"); } }
      }

      /// <summary>
      /// Gets or sets the path to the custom device icon file.
      /// </summary>
      public string IconFile
      {
         get { return m_IconFile; }
         set { if (m_IconFile != value) { m_IconFile = value; RaisePropertyChanged("IconFile"); } }
      }


      private bool m_IsRunning;

      /// <summary>
      /// Gets or sets whether the operation is running in the background.
      /// </summary>
      public bool IsRunning
      {
         get { return m_IsRunning; }
         set { if (m_IsRunning != value) { m_IsRunning = value; RaisePropertyChanged("IsRunning"); } }
      }

      private RelayCommand m_CreateCommand;

      /// <summary>
      /// Gets the command to execute when creating the device project.
      /// </summary>
      /// <value>The command to execute when creating the device project.</value>
      public ICommand CreateCommand
      {
         get
         {
            // Created once, on first access; CanCreate is its can-execute check, so CanCreate's
            // validation and its Status updates run whenever the command's state is queried.
            return m_CreateCommand ?? (m_CreateCommand = new RelayCommand(p => CreateSolution(), p => CanCreate()));
         }
      }

      /// <summary>
      /// Checks run in the order icon, folder, absolute path, name, and the first failure sets
      /// Status and IsValid. A relative folder such as projects fails Uri.TryCreate with
      /// UriKind.Absolute and shows Invalid Solution Folder, while C:\Dev passes. With every input
      /// valid, Status is cleared and the result is just !IsRunning, so the command stays disabled
      /// during generation.
      /// </summary>
      private bool CanCreate()
      {
         // An empty icon path is allowed; only a path that is given but does not exist blocks
         // creation.
         if (!string.IsNullOrWhiteSpace(IconFile) && !File.Exists(IconFile))
         {
            Status = "Icon File Missing";
            IsValid = false;
            return false;
         }
         if (string.IsNullOrWhiteSpace(SolutionFolder))
         {
            Status = "Solution Folder Missing";
            IsValid = false;
            return false;
         }

         Uri uri;
         if (!Uri.TryCreate(SolutionFolder, UriKind.Absolute, out uri))
         {
            Status = "Invalid Solution Folder";
            IsValid = false;
            return false;
         }
         if (string.IsNullOrWhiteSpace(DeviceName))
         {
            Status = "Device Name Missing";
            IsValid = false;
            return false;
         }

         Status = string.Empty;
         IsValid = true;
         return !IsRunning;
      }

      private RelayCommand m_CancelCommand;

      /// <summary>
      /// Gets the command to execute when cancelling the device project creation.
      /// </summary>
      /// <value>The command to execute when cancelling the device project creation.</value>
      public ICommand CancelCommand
      {
         get
         {
            // Disabled while IsRunning is true, matching the Closing handler.
            return m_CancelCommand ??
                    (m_CancelCommand = new RelayCommand(p => Close(), p => !IsRunning));
         }
      }

      private void GetIconFile(object sender, RoutedEventArgs e)
      {
         // Only png, bmp and gif files are offered; a cancelled dialog leaves IconFile unchanged.
         var dlg = new OpenFileDialog
         {
            Filter = "Image |*.png;*.bmp;*.gif",
            Title = "Select Image For Device Icon"
         };

         if (dlg.ShowDialog() == true)
         {
            IconFile = dlg.FileName;
         }
      }
   }
}
