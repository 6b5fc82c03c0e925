using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Alrora.Core;
using Alrora.Core.HL7;
using Alrora.Device.TransformBase;
using Alrora.MessageViewers;
using Alrora.Share;
using Alrora.Share.Entity;
using Alrora.Share.Logger;
using Logger = Alrora.Share.Logger.Logger;

namespace Alrora.Device
{
	/// <summary>
	///     View model for use in HL7 Transform devices.
	/// </summary>
	public class HL7TransformV2Vm : ViewModelBase
	{
		#region Constructor and Owned Fields

		/// <summary>
		///     Defines the logger object for logging tasks.
		/// </summary>
		// ReSharper disable once InconsistentNaming
		private static readonly Logger Logger = LogManager.GetLogger("Alrora.Device.HL7TransformV2Vm");

		/// <summary>
		///     Holds an HL7 Standard object with all the definitions for the different HL7 messages and tables.
		/// </summary>
		public static HL7Standard HL7StandardInfo = HL7Standard.Create();

		/// <summary>
		///     The config object contains all the settings for this device.
		/// </summary>
		private readonly TransformBaseConfiguration config;

		/// <summary>
		///     Defines an object with access to all user inputs for this device.
		/// </summary>
		private readonly IDeviceUIParams deviceUiParams;

		/// <summary>
		///     Defines the object used to synchronize thread access for critical sections.
		/// </summary>
		private readonly object syncObject = new object();

		/// <summary>
		///     Initializes the view model with the device configuration and the device user interface parameters.
		/// </summary>
		/// <param name="config">TransformBaseConfiguration</param>
		/// <param name="deviceUIParams">IDeviceUIParams</param>
		public HL7TransformV2Vm(TransformBaseConfiguration config, IDeviceUIParams deviceUIParams)
		{
			this.config = config;
			this.deviceUiParams = deviceUIParams;
			config.PropertyChanged += Config_PropertyChanged;
			config.Transforms.MemberPropertyChanged += Transforms_MemberPropertyChanged;
			// Each transform saves its functions before the channel is saved.
			deviceUIParams.OnBeforeChannelSaved += (_, __) =>
			{
				foreach (Transform transform in config.Transforms)
				{
					transform.SaveFunctions();
				}
			};
			deviceUIParams.OnGlobalKeyDown += DeviceUI_KeyDown;

			// Convert old format into new format if "Unchanged" in the NotMatchedValue and UnmatchedUnchanged is not set.
			this.config.MapTables.Where(e => e.UnmatchedUnchanged == false && String.Compare(e.NotMatchedValue, "unchanged", StringComparison.InvariantCultureIgnoreCase) == 0).ToList().ForEach(e => e.UnmatchedUnchanged = true);
		}

		#endregion

		#region Working Fields

		/// <summary>
		///     Holds the object that stores the task that is executed on a background thread when messages need to be processed.
		/// </summary>
		private Task processMessageTask;

		/// <summary>
		///     Holds the cancellation token for the message processing task.
		/// </summary>
		private CancellationTokenSource processMessageTaskTokenSource;

		/// <summary>
		///     Holds the cancellation token for the create function task.
		/// </summary>
		private CancellationTokenSource createFunctionTaskTokenSource;

		/// <summary>
		///     Holds the gate that blocks message processing until the custom code has been compiled.
		/// </summary>
		private readonly ManualResetEvent compiledGate = new ManualResetEvent(false);

		/// <summary>
		///     Holds value indicating whether custom class is run-able on the client.
		/// </summary>
		private bool isClientRunable;

		/// <summary>
		///     Delays message processing so that multiple changes may be
		///     bundled up accordingly.
		/// </summary>
		private Timer compileTimer;

		/// <summary>
		///     Holds the test message channel.
		/// </summary>
		private MessageChannelDevice messageChannelDevice;

		/// <summary>
		///     Holds a value indicating that the last step skipped the remaining transforms.
		/// </summary>
		private bool isStepped;

		/// <summary>
		///     Gets the test message channel.
		/// </summary>
		private MessageChannelDevice MessageChannelDevice
		{
			get
			{
				if (this.messageChannelDevice != null)
				{
					return this.messageChannelDevice;
				}

				// The device entity is reached dynamically through the custom code view model's UI
				// parameters. This requires that CustomCodeControl has been created first.
				dynamic deviceEntity = this.customCodeControlVm.DeviceUiParams;
				Alrora.Share.Entity.Device device = deviceEntity.DeviceEntity as Alrora.Share.Entity.Device;
				this.messageChannelDevice = MessageChannelDevice.CreateTestMessageChannelDevice(null, device);

				return this.messageChannelDevice;
			}
		}

		#endregion

		#region Processing Hooks

		/// <summary>
		///     Queues the processing of the message so that multiple changes are bundled up.
		/// </summary>
		public void QueueProcessMessage()
		{
			// The timer is one-shot, because a period of -1 disables repeating. Each call pushes
			// the delay back to 200 ms, so a burst of edits causes a single run 200 ms after the
			// last one.
			if (this.compileTimer == null)
			{
				this.compileTimer = new Timer(o => ProcessMessage());
			}

			this.compileTimer.Change(200, -1);
		}

		/// <summary>
		///     Called before the message is run through the transforms.
		/// </summary>
		public virtual void BeforeMessageProcessed(BaseCustomFunctions customClass, IMessageContext context)
		{
		}

		/// <summary>
		///     Called after the message was run through the transforms.
		/// </summary>
		public virtual void AfterMessageProcessed(BaseCustomFunctions customClass, IMessageContext context)
		{
		}

		/// <summary>
		///     Called before a transform is run.
		/// </summary>
		public virtual void BeforeTransformRun(Transform transform, BaseCustomFunctions customClass, IMessageContext context)
		{
		}

		/// <summary>
		///     Called after a transform was run.
		/// </summary>
		public virtual void AfterTransformRun(Transform transform, BaseCustomFunctions customClass, IMessageContext context)
		{
		}

		/// <summary>
		///     Called before the custom class is started.
		/// </summary>
		public virtual void BeforeCustomClassStarted(BaseCustomFunctions customClass)
		{
		}

		/// <summary>
		///     Called after the custom class was started.
		/// </summary>
		public virtual void AfterCustomClassStarted(BaseCustomFunctions customClass)
		{
		}

		/// <summary>
		///     Called before the custom class is stopped.
		/// </summary>
		public virtual void BeforeCustomClassStopped(BaseCustomFunctions customClass)
		{
		}

		/// <summary>
		///     Called after the custom class was stopped.
		/// </summary>
		public virtual void AfterCustomClassStopped(BaseCustomFunctions customClass)
		{
		}

		#endregion

		#region Working Properties

		/// <summary>
		///     Gets/sets a value indicating the status of Success/Is Skipped
		/// </summary>
		public bool IsSkipped
		{
			get => this.isSkippedField;
			set
			{
				if (this.isSkippedField == value)
				{
					return;
				}

				this.isSkippedField = value;
				RaisePropertyChanged(nameof(IsSkipped));
			}
		}

		private bool isSkippedField;

		/// <summary>
		///     Gets/sets a value indicating that the message was filtered out due to an expression returning false.
		/// </summary>
		public bool IsFiltered
		{
			get => this.isFilteredField;
			set
			{
				if (this.isFilteredField == value)
				{
					return;
				}

				this.isFilteredField = value;
				RaisePropertyChanged(nameof(IsFiltered));
			}
		}

		private bool isFilteredField;

		/// <summary>
		///     Gets/sets a value indicating the condition for a transform was not met for this message.
		/// </summary>
		public bool IsConditionMatched
		{
			get => this.isConditionMatchedField;
			set
			{
				if (this.isConditionMatchedField == value)
				{
					return;
				}

				this.isConditionMatchedField = value;
				RaisePropertyChanged(nameof(IsConditionMatched));
			}
		}

		private bool isConditionMatchedField;

		/// <summary>
		///     Holds the index of the transform that was/is being stepped through.
		/// </summary>
		public int SingleSteppingIndex
		{
			get => this.singleSteppingIndexField;
			set
			{
				if (this.singleSteppingIndexField == value)
				{
					return;
				}

				this.singleSteppingIndexField = value;
				RaisePropertyChanged(nameof(SingleSteppingIndex));
			}
		}

		private int singleSteppingIndexField = -1;

		/// <summary>
		///     Holds the view selected.
		/// </summary>
		public TransformView SelectedView
		{
			get => this.selectedViewField;
			set
			{
				if (this.selectedViewField == value)
				{
					return;
				}

				this.selectedViewField = value;
				RaisePropertyChanged(nameof(SelectedView));
			}
		}

		private TransformView selectedViewField;

		/// <summary>
		///     Gets the view of the transforms sorted by their index.
		/// </summary>
		public ICollectionView TransformsView
		{
			get
			{
				if (this.transformsView == null)
				{
					this.transformsView = new ListCollectionView(this.config.Transforms);
					this.transformsView.SortDescriptions.Add(new SortDescription(nameof(Transform.Index), ListSortDirection.Ascending));
				}

				return this.transformsView;
			}
		}

		private ICollectionView transformsView;

		/// <summary>
		///     Gets/sets the selected transform.
		/// </summary>
		public Transform SelectedTransform
		{
			get => this.selectedTransformField;
			set
			{
				if (this.selectedTransformField == value)
				{
					return;
				}

				this.selectedTransformField = value;
				RaisePropertyChanged(nameof(SelectedTransform));
			}
		}

		private Transform selectedTransformField;

		/// <summary>
		///     Creates a list of all the possible transform function types to be displayed in a selection list.
		/// </summary>
		public List<ITransformFunction> TransformTypes => this.transformTypesField ?? (this.transformTypesField = new List<ITransformFunction>
		{
			new HL7ExpressionFunction(null),
			new MapTableFunction(null),
			new MessageFilterFunction(null),
			new SegmentFilterFunction(null),
			new SkipTransformFunction(null),
			new CustomCodeFunction(null)
		});

		private List<ITransformFunction> transformTypesField;

		#endregion

		#region Working Commands

		/// <summary>
		///     Adds a new transform to the transformation chain.
		/// </summary>
		public ICommand AddTransformCommand => this.addTransformCommand ?? (this.addTransformCommand = new RelayCommand(AddTransform, o => true));

		private RelayCommand addTransformCommand;

		private void AddTransform(object o)
		{
			try
			{
				var toInsertMenuItem = o as MenuItem;

				if (toInsertMenuItem is null)
				{
					return;
				}

				ITransformFunction transformType = toInsertMenuItem.DataContext as ITransformFunction;

				if (transformType is null)
				{
					return;
				}

				// Without an insert position, the transform is appended after the highest index.
				// For example, indexes 0, 1 and 2 give 3.
				int newIndex = this.config.Transforms.Any() ? this.config.Transforms.Max(e => e.Index) + 1 : 0;

				// When the clicked item sits under a parent menu item, the parent's Tag holds an
				// offset added to the selected transform's index. Transforms at or after the
				// resulting index move down one place to open the slot. For example, with selected
				// index 2 and Tag "1", the new transform gets index 3 and the old 3 and 4 become 4
				// and 5. This path needs a selected transform and a numeric Tag; otherwise the
				// error dialog box is shown.
				var parentMenuItem = WPFHelpers.GetParentOfType(toInsertMenuItem, typeof(MenuItem), true) as MenuItem;

				if (parentMenuItem != null)
				{
					newIndex = SelectedTransform.Index + int.Parse(parentMenuItem.Tag.ToString());

					foreach (Transform transform in this.config.Transforms.OrderBy(e => e.Index).Where(e => e.Index >= newIndex))
					{
						transform.Index += 1;
					}
				}

				// The new target defaults to MSH-3. The node selected in the input viewer is used
				// instead unless it is MSH-1 or MSH-2, which hold the field separator and encoding
				// characters.
				HL7Path targetPath = new HL7Path("MSH-3");
				if (this.InOutViewers.InViewer is Hl7Viewer iv && iv.SelectedNode is not null)
				{
					if (iv.SelectedNode.Path.Segment != "MSH" || (iv.SelectedNode.Path.Segment == "MSH" && iv.SelectedNode.Path.Field > 2))
					{
						targetPath = iv.SelectedNode.Path;
					}
				}

				var newTransform = new Transform
				{
					IsEnabled = true,
					Index = newIndex,
					TargetPath = targetPath,
					Configuration = this.config
				};

				newTransform.TransformFunction = transformType.CreateNew(newTransform, targetPath);
				// New transforms always run until the user sets a condition.
				newTransform.ConditionFunction = new HL7ExpressionFunction(newTransform) { DefaultExpression = "ALWAYS" };

				switch (newTransform.TransformFunction)
				{
					case HL7ExpressionFunction hl7ExpressionFunction:
						hl7ExpressionFunction.ExpressionEvaluator.Expression = "'Change_Me'";
						break;
				}

				this.config.Transforms.Add(newTransform);

				SelectedTransform = newTransform;
			}
			catch (Exception exception)
			{
				DisplayErrorDialog(exception);
			}
		}

		/// <summary>
		///     Adds a new transform to the transformation chain.
		/// </summary>
		private void AddTransform(Transform transform)
		{
			try
			{
				if (transform is null)
				{
					return;
				}

				int newIndex = this.config.Transforms.Any() ? this.config.Transforms.Max(e => e.Index) + 1 : 0;

				// The copy is appended at the end and reuses the function objects of the given
				// transform.
				var newTransform = new Transform
				{
					Index = newIndex,
					Description = transform.Description,
					TargetPath = transform.TargetPath,
					IsEnabled = transform.IsEnabled,
					ConditionFunction = transform.ConditionFunction,
					TransformFunction = transform.TransformFunction
				};

				this.config.Transforms.Add(newTransform);
			}
			catch (Exception exception)
			{
				DisplayErrorDialog(exception);
			}
		}

		/// <summary>
		///     Command bound to the insert transform button; it performs no action itself.
		/// </summary>
		public ICommand InsertTransformCommand => this.insertTransformCommand ?? (this.insertTransformCommand = new RelayCommand(f => { }, c => SelectedTransform is not null));

		private RelayCommand insertTransformCommand;

		/// <summary>
		///     Deletes the specified transform from the transformation chain.
		/// </summary>
		public ICommand DeleteTransformCommand => this.deleteTransformCommand ?? (this.deleteTransformCommand = new RelayCommand(f => DeleteTransform(), c => SelectedTransform != null));

		private RelayCommand deleteTransformCommand;

		/// <summary>
		///     Deletes the specified transform from the transformation chain after the user confirmed it.
		/// </summary>
		private void DeleteTransform()
		{
			try
			{
				if (SelectedTransform is null)
				{
					return;
				}

				// The transform number in the prompt is 1-based, matching the other messages.
				var result = MessageDialog.ShowFormat("Remove Transform", false, MessageDialogStyle.YesNo, "Remove transform {0} ({1})?", SelectedTransform.Index + 1, SelectedTransform.TargetPath);
				if (result is false or null)
				{
					return;
				}

				this.config.Transforms.Remove(SelectedTransform);

				// Indexes are renumbered without gaps after a delete. For example, 0, 1 and 3
				// become 0, 1 and 2. The move commands depend on this.
				UpdateIndexes();
			}
			catch (Exception exception)
			{
				DisplayErrorDialog(exception);
			}
		}

		private void UpdateIndexes()
		{
			int newIndex = 0;
			foreach (Transform transform in this.config.Transforms.OrderBy(n => n.Index).ToList())
			{
				transform.Index = newIndex++;
			}
		}

		/// <summary>
		///     Moves the specified transform up in the transformation chain.
		/// </summary>
		public ICommand MoveUpCommand => this.moveUpCommand ?? (this.moveUpCommand = new RelayCommand(MoveUp, p => SelectedTransform != null && SelectedTransform.Index > 0));

		private RelayCommand moveUpCommand;

		private void MoveUp(object param)
		{
			try
			{
				{
					if (SelectedTransform is null)
					{
						return;
					}

					int selectedIndex = SelectedTransform.Index;

					// The swap assumes contiguous indexes, as kept by UpdateIndexes. The neighbour
					// above has exactly selectedIndex - 1.
					var transform = this.config.Transforms.FirstOrDefault(e => e.Index == selectedIndex - 1);

					if (transform is null)
					{
						return;
					}

					transform.Index += 1;
					SelectedTransform.Index -= 1;

					// The sort is applied again because changing Index does not re-sort the view
					// by itself.
					this.TransformsView.Refresh();
				}
			}
			catch (Exception exception)
			{
				DisplayErrorDialog(exception);
			}
		}

		/// <summary>
		///     Moves the specified transform down in the transformation chain.
		/// </summary>
		public ICommand MoveDownCommand => this.moveDownCommand ?? (this.moveDownCommand = new RelayCommand(MoveDown, p => SelectedTransform != null && this.config.Transforms.Any(e => e.Index > SelectedTransform.Index)));

		private RelayCommand moveDownCommand;

		private void MoveDown(object param)
		{
			try
			{
				{
					if (SelectedTransform is null)
					{
						return;
					}

					int selectedIndex = SelectedTransform.Index;

					// The swap by one also assumes that the next higher index is exactly
					// selectedIndex + 1.
					var transform = this.config.Transforms.OrderBy(e => e.Index).FirstOrDefault(e => e.Index > selectedIndex);

					if (transform is null)
					{
						return;
					}

					transform.Index -= 1;
					SelectedTransform.Index += 1;

					this.TransformsView.Refresh();
				}
			}
			catch (Exception exception)
			{
				DisplayErrorDialog(exception);
			}
		}

		/// <summary>
		///     Does a copy single command in the transformation editor.
		/// </summary>
		public ICommand CopySingleCommand => this.copySingleCommand ?? (this.copySingleCommand = new RelayCommand(f => CopyAction(), c => SelectedTransform is not null));

		private RelayCommand copySingleCommand;

		/// <summary>
		///     Copies all the transforms to the clipboard.
		/// </summary>
		public ICommand CopyAllCommand => this.copyAllCommand ?? (this.copyAllCommand = new RelayCommand(o => CopyAction(true), o => true));

		private RelayCommand copyAllCommand;

		// Defines a clipboard container for the transforms.
		private void CopyAction(bool wholeVm = false)
		{
			try
			{
				{
					// The whole configuration is serialized in both cases. A null CopyIndex means
					// every transform is copied.
					var tn = new TransformBase.TransformBaseClipboardContainer
					{
						Configuration = this.config,
						CopyIndex = wholeVm ? null : (int?)SelectedTransform.Index
					};

					Clipboard.SetText(Serialization.Serialize(tn, true));
				}
			}
			catch (Exception exception)
			{
				DisplayErrorDialog(exception);
			}
		}

		/// <summary>
		///     Does paste transform in the transformation editor.
		/// </summary>
		public ICommand PasteTransformCommand => this.pasteTransformCommand ?? (this.pasteTransformCommand = new RelayCommand(f => PasteTransform(), c => Clipboard.ContainsText()));

		private RelayCommand pasteTransformCommand;

		/// <summary>
		///     Pastes transform(s) from the clipboard, making use of a transform clipboard container.
		/// </summary>
		private void PasteTransform()
		{
			try
			{
				TransformBase.TransformBaseClipboardContainer tn;

				try
				{
					// Any deserialization failure is replaced with a single message the user can
					// understand.
					tn = Serialization.Deserialize<TransformBase.TransformBaseClipboardContainer>(Clipboard.GetText());
				}
				catch
				{
					throw new Exception("Clipboard content not recognized as valid transform content.");
				}

				if (tn.CopyIndex != null)
				{
					Transform transform = tn.Configuration.Transforms.FirstOrDefault(e => e.Index == (int)tn.CopyIndex);

					if (transform is null)
					{
						return;
					}

					var transforms = new List<Transform>() { transform };

					// Map tables are merged before the single transform is added. For a full paste
					// they are merged after the transforms are added.
					AddMapTables(transforms, tn);

					// Pasted transforms are attached to this configuration instead of the
					// deserialized one.
					if (transform.Configuration != this.config)
					{
						transform.SetConfiguration(this.config);
					}

					AddTransform(transform);
				}
				else
				{
					foreach (Transform transform in tn.Configuration.Transforms)
					{
						if (transform.Configuration != this.config)
						{
							transform.SetConfiguration(this.config);
						}

						AddTransform(transform);
					}

					AddMapTables(tn.Configuration.Transforms, tn);
				}

				// refresh the custom functions only on successful paste
				if (this.Compiler.CompileResults != null)
				{
					RefreshTransformFunctions(this.Compiler.CompileResults.CompiledAssembly);
				}
			}
			catch (Exception exception)
			{
				DisplayErrorDialog(exception);
			}
		}

		private void AddMapTables(IEnumerable<Transform> transforms, TransformBase.TransformBaseClipboardContainer tn)
		{
			try
			{
				var existingMapTables = new List<MapTable>();
				var newMapTables = new List<MapTable>();

				foreach (Transform t in transforms)
				{
					// ReSharper disable PossibleInvalidCastException
					MapTableFunction transformMapFunction = t.TransformFunction as MapTableFunction;
					MapTableFunction conditionMapFunction = t.ConditionFunction as MapTableFunction;
					// ReSharper restore PossibleInvalidCastException

					if (transformMapFunction is null && conditionMapFunction is null)
					{
						continue;
					}

					// Clipboard tables whose name is new are added directly. Tables whose name
					// already exists are collected and replaced together after a single
					// confirmation.
					if (transformMapFunction != null)
					{
						MapTable clipboardMapTable = tn.Configuration.MapTables.First(e => e.TableId == transformMapFunction.MapTableConfig.TableId);

						MapTable m = this.config.MapTables.FirstOrDefault(e => e.MappingTableName == clipboardMapTable.MappingTableName);
						if (m is null)
						{
							this.config.MapTables.Add(clipboardMapTable);
						}
						else
						{
							existingMapTables.Add(m);
							newMapTables.Add(clipboardMapTable);
						}
					}

					if (conditionMapFunction is null)
					{
						continue;
					}

					MapTable searchMapTable = tn.Configuration.MapTables.FirstOrDefault(e => e.MappingTableName == conditionMapFunction.MapTableName);
					MapTable existingMapTable = this.config.MapTables.FirstOrDefault(e => e.MappingTableName == conditionMapFunction.MapTableName);

					if (existingMapTable is null)
					{
						this.config.MapTables.Add(searchMapTable);
						continue;
					}

					existingMapTables.Add(existingMapTable);
					newMapTables.Add(searchMapTable);
				}

				if (!existingMapTables.Any())
				{
					return;
				}

				// The question is asked once for all conflicting tables together.
				var result = MessageDialog.Show("Replace existing map table(s) with those on the clipboard?", "Map Tables", false, MessageDialogStyle.YesNo, true);
				if (result is false or null)
				{
					return;
				}

				this.config.MapTables.Remove(existingMapTables);
				this.config.MapTables.AddRange(newMapTables);
			}
			catch
			{
			}
		}

		/// <summary>
		///     Preview the message after running that transform.
		/// </summary>
		public ICommand StepTransformCommand => this.stepTransformCommand ?? (this.stepTransformCommand = new RelayCommand(f => StepTransformAsync(), c => this.config.Transforms.Any(e => e.IsEnabled)));

		private RelayCommand stepTransformCommand;

		/// <summary>
		///     Preview and single stepping mechanism.
		/// </summary>
		private async void StepTransformAsync()
		{
			// After a step that skipped the remaining transforms, the next step ends stepping
			// instead of moving on.
			if (this.isStepped)
			{
				StopUISingleStepping();
				this.isStepped = false;
				return;
			}

			// Flags are cleared so that only one transform is stepped into at a time.
			this.config.Transforms.ForEach(e => e.IsSteppedInto = false);

			var transforms = this.config.Transforms.Where(e => e.IsEnabled).OrderBy(e => e.Index).ToList();
			// The next enabled transform after the current index is run. At -1, which means not
			// stepping, this is the first enabled transform. When none is left, stepping ends and
			// the full chain runs again.
			var nextTransform = transforms.FirstOrDefault(e => e.Index > this.SingleSteppingIndex);

			if (nextTransform is null)
			{
				StopUISingleStepping();
			}
			else
			{
				this.SingleSteppingIndex = nextTransform.Index;
				nextTransform.IsSteppedInto = true;
				this.SelectedTransform = nextTransform;
				await ProcessMessage();

				if (this.IsSkipped)
				{
					this.isStepped = true;
				}
			}
		}

		/// <summary>
		///     Stops stepping through the transforms.
		/// </summary>
		public ICommand StopSteppingCommand => this.stopSteppingCommand ?? (this.stopSteppingCommand = new RelayCommand(a => StopUISingleStepping(), d => this.SingleSteppingIndex >= 0));

		private RelayCommand stopSteppingCommand;

		/// <summary>
		///     Stops stepping through the conditions and transformation for an HL7 message.
		/// </summary>
		private void StopUISingleStepping()
		{
			this.config.Transforms.ForEach(t => t.IsSteppedInto = false);

			// -1 means not stepping and enables the full run in ProcessMessage.
			this.SingleSteppingIndex = -1;

			this.SelectedTransform = this.config.Transforms.OrderBy(q => q.Index).FirstOrDefault();

			// The full chain runs again so that the output shows the complete result.
			_ = ProcessMessage();
		}

		#endregion

		#region AttachmentsViewer, InViewer, and OutViewer properties

		/// <summary>
		///     Holds the viewers for the In and Out messages.
		/// </summary>
		public InOutViewerProvider InOutViewers
		{
			get
			{
				if (this.inOutViewersField is null)
				{
					this.inOutViewersField = new InOutViewerProvider(new Hl7Viewer(), new Hl7Viewer(), this.deviceUiParams, true)
					{
						ShowAttachmentsViewers = true,
						CanDisplayDiffs = true,
						CanInViewerTypeChange = true,
						CanOutViewerTypeChange = true,
						IsMessageNavigationEnabled = true
					};
					this.inOutViewersField.MessageChanged += InOutViewers_MessageChanged;
				}

				return this.inOutViewersField;
			}
		}

		private InOutViewerProvider inOutViewersField;

		/// <summary>
		/// The out viewer is set by processing itself, so reacting to its changes would start
		/// processing again.
		/// </summary>
		private void InOutViewers_MessageChanged(object sender, MessageChangedEventArgs e)
		{
			if (e.Viewer == this.InOutViewers.OutViewer)
			{
				return;
			}

			_ = ProcessMessage();
		}

		#endregion

		#region CustomCodeControl properties, commands, and methods

		/// <summary>
		///     The code to insert in the primary class when generating the class.
		///     Derived classes should override this if they want to use Vb.net.
		/// </summary>
		public virtual string PrimaryCSharpTemplate => Properties.Resources.PrimaryTemplate;

		/// <summary>
		///     The code to insert in the secondary class when generating the class.
		///     Derived classes should override this if they want to use Vb.net.
		/// </summary>
		public virtual string SecondaryCSharpTemplate => Properties.Resources.SecondaryTemplate;

		/// <summary>
		///     The code to insert in the primary class when generating the class.
		///     Derived classes should override this if they want to use Vb.net.
		/// </summary>
		public virtual string PrimaryVbTemplate => Properties.Resources.PrimaryVbTemplate;

		/// <summary>
		///     The code to insert in the secondary class when generating the class.
		///     Derived classes should override this if they want to use Vb.net.
		/// </summary>
		public virtual string SecondaryVbTemplate => Properties.Resources.SecondaryVbTemplate;

		/// <summary>
		///     The name to give the custom class when generating it.
		/// </summary>
		public virtual string CustomClassFullyQualifiedName => "Alrora.Device.CustomFunctions";

		/// <summary>
		///     The type of the custom transform functions base class.
		/// </summary>
		public virtual Type BaseType => typeof(BaseCustomFunctions);

		/// <summary>
		///     Holds the view model of the custom code editing control.
		/// </summary>
		private CustomCodeControlViewModel customCodeControlVm;

		/// <summary>
		///     Holds the custom code editing control instance.
		/// </summary>
		private CustomCodeControl customCodeControl;

		/// <summary>
		///     Holds the custom code editing control.
		/// </summary>
		public CustomCodeControl CustomCodeControl
		{
			get
			{
				if (this.customCodeControl is null)
				{
					string primaryClassCode = this.config.CustomCodeConfiguration.Language == Language.CSharp ? this.PrimaryCSharpTemplate : this.PrimaryVbTemplate;
					string secondaryClassCode = this.config.CustomCodeConfiguration.Language == Language.CSharp ? this.SecondaryCSharpTemplate : this.SecondaryVbTemplate;
					this.customCodeControlVm = new CustomCodeControlViewModel(customCodeConfiguration: this.config.CustomCodeConfiguration,
					                                                          deviceUiParams: this.deviceUiParams,
					                                                          isMaximized: false,
					                                                          primaryClassCode: primaryClassCode,
					                                                          secondaryClassCode: secondaryClassCode,
					                                                          wrapLines: false,
					                                                          isStartupCodeFolded: true,
					                                                          customClassFullyQualifiedName: this.CustomClassFullyQualifiedName,
					                                                          baseType: this.BaseType)
					{
						IsCompileErrorsVisible = true,
						IsBuildOutputVisible = true,
						IsAttachmentsVisible = false,
						IsDebugOutputVisible = false,
						IsSearchVisible = true,
						IsInOutMessageViewersVisible = false,
						SelectedToolWindowIndex = 2
					};
					// Compiler reads the view model created just above. Until this getter has run,
					// Compiler and MessageChannelDevice cannot be used.
					RaisePropertyChanged(propertyName: nameof(this.Compiler));

					this.customCodeControlVm.LanguageChanged += this.CustomCodeControlVm_LanguageChanged;
					this.customCodeControl = new CustomCodeControl(viewModel: this.customCodeControlVm);
					this.customCodeControlVm.Compiler.CodeCompiled += this.Compiler_CodeCompiled;
					// Any change to the custom code configuration closes the compiled gate until
					// the next compile.
					this.config.CustomCodeConfiguration.PropertyChanged += this.CustomCodeConfiguration_OnPropertyChanged;
				}

				return this.customCodeControl;
			}
		}

		/// <summary>
		///     Holds the Compiler object from the code control.
		/// </summary>
		public Compiler Compiler => this.customCodeControlVm.Compiler;

		/// <summary>
		///     Gets the tool bar that should be displayed by the containing dialog.
		/// </summary>
		public CustomCodeControlToolbar CustomCodeControlToolbar => this.customCodeControlToolbarField ?? (this.customCodeControlToolbarField = new CustomCodeControlToolbar((ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor)this.CustomCodeControl.Editor) { DataContext = this.CustomCodeControl });

		private CustomCodeControlToolbar customCodeControlToolbarField;

		/// <summary>
		///     Handles the code compiled event to re-populate the function list and
		///     determine whether any functions are missing.
		/// </summary>
		/// <param name="sender">The sender of the command.</param>
		/// <param name="e">The data for the event.</param>
		private async void Compiler_CodeCompiled(object sender, CompiledEventArgs e)
		{
			try
			{
				// Earlier compile error entries are found by their exact text. Each one is removed
				// separately so that one failed removal does not stop the others.
				var toRemoves = this.deviceUiParams.ValidationErrors.Where(v => v.ErrorContent is string content && content == "Compile Errors Exist").ToList();
				foreach (ValidationError toRemove in toRemoves)
				{
					try
					{
						this.deviceUiParams.ValidationErrors.Remove(toRemove);
					}
					catch
					{
					}
				}

				if (e.Compiler.CompileErrors.Any())
				{
					this.deviceUiParams.ValidationErrors.Add(new ValidationError(new ExceptionValidationRule(), this, "Compile Errors Exist", null));
					// Functions are not refreshed when the code does not compile, so transforms
					// keep their previous function bindings.
					return;
				}

				BaseCustomFunctions customClass = await TestCustomClassCreateAsync();
				RefreshTransformFunctions(customClass.GetType().Assembly);
				RefreshFunctionsInConfiguration();
			}
			catch (Exception exception)
			{
				// Dont show MessageBox, got to show the error in the custom code error panel.
				Dispatch(() => { this.customCodeControl.Vm.Compiler.CompileErrorsAndWarnings.Add(new CompileErrorWrapper(new System.CodeDom.Compiler.CompilerError(string.Empty, 0, 0, "000", exception.GetExceptionChain()), null)); });
				this.deviceUiParams.ValidationErrors.Add(new ValidationError(new ExceptionValidationRule(), this, "Compile Errors Exist", null));
			}
			finally
			{
				// The gate is opened on success, on compile errors and on exceptions. This lets
				// waiting preview runs proceed, using whatever custom class instance the
				// configuration already holds.
				this.compiledGate.Set();
			}

			// This is only reached when the compile had no errors, because the early return above
			// skips it.
			UpdateUnsetFunctionsValidationErrors();
		}

		/// <summary>
		///     Determines whether any transforms are using a function
		///     that was deleted or renamed and marks any transforms as invalid.
		/// </summary>
		private void UpdateUnsetFunctionsValidationErrors()
		{
			try
			{
				// Only entries tagged with InternalValidationError are removed. This lets the
				// method run repeatedly without piling up duplicate entries or dropping other
				// errors.
				this.deviceUiParams.ValidationErrors.Where(e => e.Exception is InternalValidationError).ToList().ForEach(e => this.deviceUiParams.ValidationErrors.Remove(e));

				this.config.Transforms.Where(e => e.DesignValidationError is InternalValidationError).ToList().ForEach(e => e.DesignValidationError = null);

				foreach (Transform transform in this.config.Transforms.OrderBy(e => e.Index))
				{
					// ReSharper disable PossibleInvalidCastException
					CustomCodeFunction transformFunction = transform.TransformFunction as CustomCodeFunction;
					CustomCodeFunction conditionFunction = transform.ConditionFunction as CustomCodeFunction;
					// ReSharper restore PossibleInvalidCastException

					if (transformFunction is not null)
					{
						if (transformFunction.CustomTransformFunction.MethodInfo is null)
						{
							var validationError = new InternalValidationError($"No function set for transform on line {transform.Index + 1}.");
							this.deviceUiParams.ValidationErrors.Add(new ValidationError(new ExceptionValidationRule(), this, validationError.Message, validationError));
							transform.DesignValidationError = validationError;
						}
					}

					if (conditionFunction is null)
					{
						continue;
					}

					if (conditionFunction.CustomTransformFunction.MethodInfo != null)
					{
						continue;
					}

					// A condition error overwrites the transform error on the same transform. Line
					// numbers shown to the user are 1-based.
					var validationError1 = new InternalValidationError($"No function set for condition on line {transform.Index + 1}.");
					this.deviceUiParams.ValidationErrors.Add(new ValidationError(new ExceptionValidationRule(), this, validationError1.Message, validationError1));
					transform.DesignValidationError = validationError1;
				}
			}
			catch (Exception exception)
			{
				Logger.WarnFormat(5732, "Failed to validate unset functions: {0}", exception.GetExceptionChain());
			}
		}

		private void RefreshTransformFunctions(System.Reflection.Assembly assembly)
		{
			if (assembly is null)
			{
				return;
			}

			foreach (Transform transform in this.config.Transforms)
			{
				// ReSharper disable PossibleInvalidCastException
				CustomCodeFunction transformFunction = transform.TransformFunction as CustomCodeFunction;
				CustomCodeFunction conditionFunction = transform.ConditionFunction as CustomCodeFunction;
				// ReSharper restore PossibleInvalidCastException

				transformFunction?.RefreshFunctions(assembly);
				conditionFunction?.RefreshFunctions(assembly);
			}
		}

		/// <summary>
		///     Copies the boolean and non-boolean function lists to their respective custom transform functions
		///     in the configuration.
		/// </summary>
		private void RefreshFunctionsInConfiguration()
		{
			// Condition functions are collected as well as transform functions, so both are
			// rebound to the freshly scanned functions.
			var functions = this.config.Transforms.Where(e => e.TransformFunction is CustomCodeFunction).Select(e => (CustomCodeFunction)e.TransformFunction).ToList();
			functions.AddRange(this.config.Transforms.Where(e => e.ConditionFunction is CustomCodeFunction).Select(e => (CustomCodeFunction)e.ConditionFunction).ToList());

			(from f in functions
			 let b = this.config.CustomFunctions.FirstOrDefault(e => e.DisplayName == f.CustomTransformFunction.DisplayName)
			 select new
			 {
				 SourceArg = b,
				 Function = f
			 })
				.ToList()
				.ForEach(i =>
				{
					// A function whose display name no longer exists loses its method.
					// UpdateUnsetFunctionsValidationErrors then reports that transform as having
					// no function set.
					if (i.SourceArg is null)
					{
						i.Function.CustomTransformFunction.MethodInfo = null;

						return;
					}

					// Reflection data is set on the UI thread because the function objects are
					// bound to the editor.
					Dispatch(() => { i.Function.CustomTransformFunction.SetReflectionData(i.SourceArg); });
				});
		}

		private Task<BaseCustomFunctions> TestCustomClassCreateAsync()
		{
			return Task.Run(() =>
			{
				// Cancelling the previous token stops an older function scan from publishing its
				// function lists over the results of this newer one.
				CancellationTokenSource cts = this.createFunctionTaskTokenSource;

				if (cts is not null && !cts.IsCancellationRequested)
				{
					cts.Cancel();
				}

				this.createFunctionTaskTokenSource = new CancellationTokenSource();
				cts = this.createFunctionTaskTokenSource;

				var compilerResult = this.customCodeControlVm.Compiler.GetOrCreateBaseCustomDevice<BaseCustomFunctions>(out BaseCustomFunctions customClass, this.MessageChannelDevice);

				// The client-runnable flag is only updated when the compile did not fail. A failed
				// compile keeps the flag from the last successful one.
				if (customClass != null)
				{
					this.isClientRunable = AlroraHelper.ClientRunnable(customClass);
				}

				// The custom class receives its own list of the current map tables, taken when the
				// class is created.
				customClass.MapTables = this.config.MapTables.ToList();

				// ProcessMessage reads this instance, so the preview uses the newest class from
				// here on.
				this.config.CustomClassInstance = customClass;

				List<CustomTransformFunction> functions = CustomTransformFunction.GetFunctions(customClass, cts);

				// When no functions are found, the published function and category lists are left
				// unchanged.
				if (functions is null)
				{
					return customClass;
				}

				// A cancelled scan returns without publishing because a newer scan will publish
				// instead.
				if (cts.IsCancellationRequested)
				{
					return customClass;
				}

				Dispatch(() =>
				{
					this.config.CustomFunctions.Clear();
					this.config.CustomFunctions.AddRange(functions);

					this.config.FunctionCategories.Clear();
					this.config.BooleanFunctionCategories.Clear();

					// Categories are only built when at least one function has a category.
					// Uncategorized functions then go to "Other". For example, a Boolean function
					// in categories A and B is listed under A and B in both the general and the
					// boolean lists.
					if (functions.Any(f => f.Categories.Any()))
					{
						FunctionCategory otherCategory = this.config.FunctionCategories.AddWithReturn(new FunctionCategory { Category = "Other" });
						FunctionCategory booleanOtherCategory = this.config.BooleanFunctionCategories.AddWithReturn(new FunctionCategory { Category = "Other" });
						foreach (CustomTransformFunction function in functions)
						{
							if (!function.Categories.Any())
							{
								otherCategory.Functions.Add(function);
								if (function.ReturnType == "Boolean")
								{
									booleanOtherCategory.Functions.Add(function);
								}

								continue;
							}

							foreach (string functionCategory in function.Categories)
							{
								FunctionCategory category = this.config.FunctionCategories.FirstOrDefault(e => e.Category == functionCategory) ?? this.config.FunctionCategories.AddWithReturn(new FunctionCategory { Category = functionCategory });
								category.Functions.Add(function);

								if (function.ReturnType != "Boolean")
								{
									continue;
								}

								FunctionCategory boolCategory = this.config.BooleanFunctionCategories.FirstOrDefault(e => e.Category == functionCategory) ?? this.config.BooleanFunctionCategories.AddWithReturn(new FunctionCategory { Category = functionCategory });
								boolCategory.Functions.Add(function);
							}
						}
					}
				});

				return customClass;
			});
		}

		#endregion

		#region Validation

		/// <summary>
		///     Clears the errors left over from the previous run of the transforms.
		/// </summary>
		private void ClearOldErrors()
		{
			this.config.Transforms.ForEach(e => e.RunValidationError = null);
			// Only run-time errors are cleared, because TransformFailed adds them with
			// DataErrorValidationRule. Design and compile errors use ExceptionValidationRule and
			// remain.
			this.deviceUiParams.ValidationErrors.Remove(e => e != null && e.RuleInError is DataErrorValidationRule);
		}

		/// <summary>
		///     Marks the transform as failed and reports the error.
		/// </summary>
		/// <param name="transform">The transform that failed.</param>
		/// <param name="exception">The exception thrown by the transform.</param>
		private void TransformFailed(Transform transform, Exception exception)
		{
			transform.RunValidationError = exception;
			// DataErrorValidationRule marks this as a run-time error so that ClearOldErrors
			// removes it on the next run.
			this.deviceUiParams.ValidationErrors.Add(new ValidationError(new DataErrorValidationRule(), this)
			{
				ErrorContent = $"Transform {transform.Index + 1} failed: {exception}"
			});
		}

		/// <summary>
		///     Rebuilds the validation errors from the transform and condition functions.
		/// </summary>
		private void UpdateValidationErrors()
		{
			// Nothing is rebuilt while the error list is null.
			if (this.deviceUiParams.ValidationErrors is null)
			{
				return;
			}

			try
			{
				// This also removes the unset-function entries, because they use the same rule.
				// They are re-added by the call at the end.
				this.deviceUiParams.ValidationErrors.Remove(e => e.RuleInError is ExceptionValidationRule);
			}
			catch
			{
			}

			foreach (Transform transform in this.config.Transforms.ToList().OrderBy(e => e.Index))
			{
				Exception transformError = transform.TransformFunction.ValidationError;
				Exception conditionError = transform.ConditionFunction.ValidationError;

				if (transformError is null && conditionError is null)
				{
					transform.DesignValidationError = null;
					continue;
				}

				if (conditionError is not null)
				{
					this.deviceUiParams.ValidationErrors.Add(new ValidationError(new ExceptionValidationRule(), this)
					{
						ErrorContent = $"Transform {transform.Index + 1} condition: {transform.ConditionFunction.ValidationError}"
					});
				}

				if (transformError is not null)
				{
					this.deviceUiParams.ValidationErrors.Add(new ValidationError(new ExceptionValidationRule(), this)
					{
						ErrorContent = $"Transform {transform.Index + 1}: {transform.TransformFunction.ValidationError}"
					});
				}

				// When both functions have errors, the condition error is the one shown on the
				// transform.
				transform.DesignValidationError = conditionError ?? transformError;
			}

			UpdateUnsetFunctionsValidationErrors();
		}

		/// <summary>
		///     Marks validation errors that are raised for transforms without a function.
		/// </summary>
		private class InternalValidationError : Exception
		{
			public InternalValidationError(string message) : base(message)
			{
			}
		}

		#endregion

		#region Create/process functions

		/// <summary>
		///     Process the message for display or for actual transformation.
		/// </summary>
		public Task ProcessMessage()
		{
			try
			{
				// The lock keeps the timer thread and the UI thread from both cancelling and
				// replacing the task and token at once. Each call cancels the run before it and
				// starts exactly one new run.
				lock (this.syncObject)
				{
					Task existingProcessingTask = null;

					// Cancel any task that was working previously.
					if (this.processMessageTask is not null && !this.processMessageTask.IsCompleted)
					{
						existingProcessingTask = this.processMessageTask;
						this.processMessageTaskTokenSource.Cancel();
					}

					this.processMessageTaskTokenSource = new CancellationTokenSource();

					// Filter enabled transforms
					List<Transform> enabledTransforms = this.config.Transforms.Where(e => e.IsEnabled).OrderBy(e => e.Index).ToList();

					// The token source is captured in a local so that this task keeps checking its
					// own cancellation even after a later call replaces the field with a new
					// source.
					var token = this.processMessageTaskTokenSource;

					// With no enabled transforms, the output mirrors the input and all status
					// flags are reset. The returned task has already finished or will finish
					// immediately.
					if (!enabledTransforms.Any())
					{
						Dispatch(() => InOutViewers.OutMessage = InOutViewers.InMessage);
						this.IsConditionMatched = true;
						this.IsFiltered = this.IsSkipped = false;
						return Task.Run(() => { });
					}

					// The body first blocks on the compiled gate. The gate is closed whenever the
					// custom code configuration changes and reopened after every compile attempt,
					// so a preview never runs against a half-edited custom class. The gate has no
					// timeout, so processing waits here until a compile has finished.
					this.processMessageTask = new Task(o =>
					                                   {
						                                   // Wait for commands to end on the previous thread.
						                                   bool _ = this.compiledGate.WaitOne();

						                                   BaseCustomFunctions classInstance = this.config.CustomClassInstance;

						                                   if (classInstance is null || token.IsCancellationRequested)
						                                   {
							                                   return;
						                                   }

						                                   bool started = false;

						                                   IMessageContext context = null;

						                                   try
						                                   {
							                                   // Custom code must be marked client runnable to be
							                                   // previewed. Otherwise the exception text is shown
							                                   // as the output.
							                                   if (!this.isClientRunable)
							                                   {
								                                   throw new ExecutingCodeOnClientNotSupportedException("The custom code in this device is not marked with [ClientRunnable(true)] and cannot be run on the client side.");
							                                   }

							                                   // A cancelled earlier run may still be executing
							                                   // user code. Waiting up to 5 seconds for it keeps
							                                   // the two runs from starting and stopping the same
							                                   // custom class instance at the same time. The token
							                                   // is checked again afterwards because a newer
							                                   // request may have arrived during the wait.
							                                   if (existingProcessingTask != null && !existingProcessingTask.IsCanceled && !existingProcessingTask.IsCompleted)
							                                   {
								                                   existingProcessingTask.Wait(5000);
							                                   }

							                                   if (token.IsCancellationRequested)
							                                   {
								                                   return;
							                                   }

							                                   this.IsConditionMatched = true;
							                                   this.IsFiltered = this.IsSkipped = false;
							                                   ClearOldErrors();

							                                   // An empty or missing input message ends the run
							                                   // before the custom class is started, so the output
							                                   // viewer is not updated.
							                                   if (this.InOutViewers.InMessage is string ims && string.IsNullOrEmpty(ims))
							                                   {
								                                   return;
							                                   }

							                                   if (this.InOutViewers.InMessage is null)
							                                   {
								                                   return;
							                                   }

							                                   // Creates the processed message.
							                                   context = this.deviceUiParams.GetProcessedMessage(false);

							                                   // The message channel is assigned before Start so
							                                   // that the custom class can use it during startup.
							                                   classInstance.MessageChannel = this.MessageChannelDevice;

							                                   BeforeCustomClassStarted(classInstance);
							                                   classInstance.Start();
							                                   started = true;
							                                   AfterCustomClassStarted(classInstance);

							                                   BeforeMessageProcessed(classInstance, context);

							                                   foreach (Transform transform in enabledTransforms)
							                                   {
								                                   try
								                                   {
									                                   if (token.IsCancellationRequested)
									                                   {
										                                   return;
									                                   }

									                                   BeforeTransformRun(transform, classInstance, context);

									                                   var isFilterSet = false;

									                                   switch (context.Message)
									                                   {
										                                   case HL7Message message1:
										                                   {
											                                   if (token.IsCancellationRequested)
											                                   {
												                                   return;
											                                   }

											                                   // A repeat of -1 on the target path means every
											                                   // repeat. For example, SegmentRepeat -1 on a message
											                                   // with three OBX segments runs the transform at
											                                   // segment positions 1 to 3. Repeat -1 then runs it
											                                   // once per field repeat, counted separately within
											                                   // each of those segments.
											                                   if (transform.TargetPath.SegmentRepeat == -1 || transform.TargetPath.Repeat == -1)
											                                   {
												                                   int segmentRepeatStart = transform.TargetPath.SegmentRepeat == -1 ? 1 : transform.TargetPath.SegmentRepeat;
												                                   int segmentRepeatEnd = transform.TargetPath.SegmentRepeat == -1 ? message1.Segments.GetCount(transform.TargetPath.Segment) : transform.TargetPath.SegmentRepeat;

												                                   for (int segmentRepeatPosition = segmentRepeatStart; segmentRepeatPosition <= segmentRepeatEnd; segmentRepeatPosition++)
												                                   {
													                                   int fieldRepeatStart = transform.TargetPath.Repeat == -1 ? 1 : transform.TargetPath.Repeat;
													                                   int fieldRepeatEnd = transform.TargetPath.Repeat == -1 ? message1.Segments.GetFieldRepeatCount(new HL7Path(transform.TargetPath.Segment, segmentRepeatPosition, transform.TargetPath.Field, transform.TargetPath.Repeat, transform.TargetPath.Component, transform.TargetPath.Subcomponent)) : transform.TargetPath.Repeat;

													                                   for (int fieldRepeatPosition = fieldRepeatStart; fieldRepeatPosition <= fieldRepeatEnd; fieldRepeatPosition++)
													                                   {
														                                   // A false result means the transform skipped the
														                                   // rest of the chain or the message stopped
														                                   // processing. Either way the whole run ends here,
														                                   // not just this repeat loop.
														                                   if (!TransformMessage(transform, context, message1, segmentRepeatPosition, fieldRepeatPosition, out isFilterSet, classInstance))
														                                   {
															                                   return;
														                                   }
													                                   }
												                                   }
											                                   }
											                                   else
											                                   {
												                                   if (!TransformMessage(transform, context, message1, transform.TargetPath.SegmentRepeat, transform.TargetPath.Repeat, out isFilterSet, classInstance))
												                                   {
													                                   return;
												                                   }
											                                   }

											                                   break;
										                                   }
										                                   default:
										                                   {
											                                   // Non-HL7 messages are passed with no message and
											                                   // repeat positions 0, so only the condition and
											                                   // function results apply. The stepped-into check is
											                                   // made here because this branch returns before the
											                                   // shared check below.
											                                   if (!TransformMessage(transform, context, null, 0, 0, out isFilterSet, classInstance) || transform.IsSteppedInto)
											                                   {
												                                   this.IsConditionMatched = isFilterSet;
												                                   return;
											                                   }

											                                   break;
										                                   }
									                                   }

									                                   // While single stepping, the run stops after the
									                                   // stepped transform. IsConditionMatched then shows
									                                   // whether its condition held at the last position
									                                   // evaluated.
									                                   if (transform.IsSteppedInto)
									                                   {
										                                   this.IsConditionMatched = isFilterSet;
										                                   return;
									                                   }
								                                   }
								                                   catch (Exception exception)
								                                   {
									                                   if (token.IsCancellationRequested is false)
									                                   {
										                                   InOutViewers.OutMessage = new Exception($"Transform {transform.Index + 1} threw an exception: {exception}");
										                                   TransformFailed(transform, exception);
									                                   }

									                                   return;
								                                   }
							                                   }
						                                   }
						                                   catch (Exception exception)
						                                   {
							                                   if (token.IsCancellationRequested is false)
							                                   {
								                                   InOutViewers.OutMessage = exception;
							                                   }
						                                   }
						                                   finally
						                                   {
							                                   // The class is stopped only if Start succeeded. The
							                                   // output is then replaced by the context's message,
							                                   // and that happens after every return path inside
							                                   // the loop.
							                                   if (classInstance is not null)
							                                   {
								                                   if (started)
								                                   {
									                                   AfterMessageProcessed(classInstance, context);

									                                   InOutViewers.OutMessage = ((IMessageContext)context).Message;

									                                   BeforeCustomClassStopped(classInstance);
									                                   classInstance.Stop();
									                                   AfterCustomClassStopped(classInstance);
								                                   }
							                                   }
						                                   }
					                                   }, null, token.Token);

					this.processMessageTask.Start();

					return this.processMessageTask;
				}
			}
			catch (Exception e)
			{
				InOutViewers.OutMessage = e;
			}

			return null;
		}

		/// <summary>
		///     Transforms the HL7 message using the HL7 transform configuration.
		/// </summary>
		private bool TransformMessage(Transform transform, IMessageContext context, HL7Message message, int segmentRepeat, int fieldRepeat, out bool isFilterSet, BaseCustomFunctions customClass)
		{
			try
			{
				// The condition must return a boolean. Any other result throws on this cast, and
				// the caller reports it as a failure of this transform. A false condition leaves
				// the message untouched and continues the chain.
				isFilterSet = (bool)transform.ConditionFunction.Evaluate(context, segmentRepeat, fieldRepeat);

				if (!isFilterSet)
				{
					return true;
				}

				// Functions that set the target path have their result written at the current
				// segment and field repeat positions.
				if (transform.TransformFunction.SetsTargetPath)
				{
					HL7Path path = transform.TargetPath;
					path.SegmentRepeat = segmentRepeat;
					path.Repeat = fieldRepeat;

					object transformReturn = transform.TransformFunction.Evaluate(context, segmentRepeat, fieldRepeat);

					// A null result leaves the field as it was. Non-HL7 messages are never written
					// to here.
					if (transformReturn is not null && message is not null)
					{
						message[path] = transformReturn.ToString();
					}
				}
				else
				{
					object result = transform.TransformFunction.Evaluate(context, segmentRepeat, fieldRepeat);

					// A bypass result ends the chain and shows the message as it stood at this
					// transform.
					if (result is BypassTransform)
					{
						this.IsSkipped = true;
						InOutViewers.OutMessage = message;

						return false;
					}
				}

				// The context can be told to stop processing during either function. In that case
				// the message counts as filtered and the remaining transforms are not run.
				if (context.StopProcessing)
				{
					this.IsFiltered = true;
					InOutViewers.OutMessage = message;
					return false;
				}

				return true;
			}
			finally
			{
				// AfterTransformRun fires once per repeat position evaluated, including when the
				// condition or function throws.
				AfterTransformRun(transform, customClass, context);
			}
		}

		#endregion

		#region Member variables

		/// <summary>
		///     Shows the map table editor.
		/// </summary>
		public ICommand EditMapTableCommand
		{
			get
			{
				return this.editMapTableCommand ?? (this.editMapTableCommand = new RelayCommand(o => EditMapTable(), e => true));
			}
		}

		private RelayCommand editMapTableCommand;

		/// <summary>
		///     Shows the popup for editing the map tables.
		/// </summary>
		/// <param name="selectedCode">The name of the map table to select in the popup.</param>
		private void EditMapTable(string selectedCode = null)
		{
			// A copy is taken before the popup opens so that tables can be matched by TableId
			// afterwards and renamed ones detected.
			Tracker<MapTable> tableClone = Serialization.Clone(this.config.MapTables);
			var popup = new MapTablePopup(this.config.MapTables, selectedCode);
			popup.ShowDialog();

			foreach (MapTable mapTable in this.config.MapTables)
			{
				var newTable = tableClone.FirstOrDefault(e => e.TableId == mapTable.TableId);

				if (newTable is null)
				{
					continue;
				}

				// Only a renamed table causes map table transforms to refresh their displayed
				// table name.
				if (newTable.MappingTableName == mapTable.MappingTableName)
				{
					continue;
				}

				foreach (Transform transform in this.config.Transforms)
				{
					// ReSharper disable PossibleInvalidCastException
					MapTableFunction transformFunction = transform.TransformFunction as MapTableFunction;
					// ReSharper restore PossibleInvalidCastException

					transformFunction?.RefreshMapTableName();
				}
			}
		}

		/// <summary>
		///     Shows the editor that belongs to the function of a transform.
		/// </summary>
		public ICommand ShowEditorCommand
		{
			get => this.showEditorCommand ?? (this.showEditorCommand = new RelayCommand(ShowEditor, e => true));
		}

		private RelayCommand showEditorCommand;

		/// <summary>
		///     Handles the ShowEditor function for transforms.
		/// </summary>
		/// <param name="sender">The object that was clicked.</param>
		private void ShowEditor(object sender)
		{
			try
			{
				if (SelectedTransform is null)
				{
					return;
				}

				// ReSharper disable PossibleInvalidCastException
				MapTableFunction mapTableFunction = sender as MapTableFunction;
				CustomCodeFunction customFunction = sender as CustomCodeFunction;
				// ReSharper restore PossibleInvalidCastException

				switch (mapTableFunction)
				{
					case not null:
					{
						EditMapTable(mapTableFunction.MapTableName);

						return;
					}
				}

				switch (customFunction)
				{
					case null:
					{
						return;
					}
				}

				SelectedView = TransformView.Code;

				foreach (CodeFileDocument codeFileDocument in this.customCodeControlVm.CodeFileDocuments.Where(e => e.CodeFile.IsUserCode))
				{
					codeFileDocument.IsSelected = true;

					foreach (var symbol in this.CustomCodeControl.Toolbar.SymbolSelector.MemberSymbols)
					{
						// ReSharper disable PossibleInvalidCastException
						var contentProvider = symbol.ContentProvider as ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider;
						// ReSharper restore PossibleInvalidCastException

						if (contentProvider == null || !contentProvider.HtmlSnippet.Contains("> " + customFunction.CustomTransformFunction.DisplayName + "("))
						{
							continue;
						}

						void action()
						{
							try
							{
								this.CustomCodeControlToolbar.SymbolSelector.SelectedRootSymbol = symbol;
							}
							catch (Exception e)
							{
								// Sometimes we attempt to change this object in the message viewer from a non-
								// GUI thread that will result in a cross thread exception.  We can ignore
								// these exceptions.
								Logger.InfoFormat("Unable to set selected symbol. {0}", e);
							}
						}

						// The selection is queued at background priority, and failures are only
						// logged.
						DispatchBackground(action);

						return;
					}
				}
			}
			catch (Exception exception)
			{
				Logger.WarnFormat(5712, "Failed to display associated edit screen: {0}", exception.GetExceptionChain());
			}
		}

		#endregion

		#region Optional1Control only used for HL7 Transform V2 Device

		/// <summary>
		///     Includes the Optional 1 For custom output
		///     control.
		/// </summary>
		public bool IsOptional1TabVisible
		{
			get => this.isOptional1TabVisibleField;
			set
			{
				if (this.isOptional1TabVisibleField == value)
				{
					return;
				}

				this.isOptional1TabVisibleField = value;
				RaisePropertyChanged(nameof(IsOptional1TabVisible));
			}
		}

		private bool isOptional1TabVisibleField;

		/// <summary>
		///     Adds an Optional 1 parameter to the output control.
		/// </summary>
		public virtual FrameworkElement Optional1Control => this.optional1ControlField ?? (this.optional1ControlField = new FrameworkElement());

		private FrameworkElement optional1ControlField;

		#endregion

		#region Event Handlers

		/// <summary>
		///     Listens for property changes on transforms (configuration or conditions).
		/// </summary>
		/// <param name="sender">The object that generated the event.</param>
		/// <param name="e">Data about the event.</param>
		private void Transforms_MemberPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// RunValidationError, DesignValidationError and IsSteppedInto are set by processing
			// and validation themselves. Reacting to them here would queue processing again in a
			// loop.
			bool isRunValidationError = e.PropertyName == nameof(Transform.RunValidationError);
			bool isDesignValidationError = e.PropertyName == nameof(Transform.DesignValidationError);
			bool isSteppedInto = e.PropertyName == nameof(Transform.IsSteppedInto);
			bool isValidationError = e.PropertyName == "ValidationError";
			bool isTransforms = e.PropertyName == nameof(TransformBaseConfiguration.Transforms);

			// These properties do not affect the processed message.
			if (isRunValidationError || isDesignValidationError || isSteppedInto)
			{
				return;
			}

			if (isValidationError)
			{
				UpdateValidationErrors();
			}

			// Without an early return, every other property change, including the two handled
			// above, queues a new preview run.
			if (isTransforms)
			{
				UpdateUnsetFunctionsValidationErrors();
			}

			QueueProcessMessage();
		}

		/// <summary>
		///     Monitors the configuration for changes to the source so that
		///     the unset function errors are updated.
		/// </summary>
		/// <param name="sender">The object that generated the event.</param>
		/// <param name="e">Data about the event.</param>
		private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Source")
			{
				UpdateUnsetFunctionsValidationErrors();
			}
		}

		/// <summary>
		///     Listens to keyboard strokes and handles them based on the context.
		/// </summary>
		/// <param name="sender">The object that generated the event.</param>
		/// <param name="e">Data about the event.</param>
		private void DeviceUI_KeyDown(object sender, KeyEventArgs e)
		{
			// WPF reports F10 as a system key, so the real key is in SystemKey rather than Key.
			if (e.SystemKey != Key.F10)
			{
				return;
			}

			StepTransformAsync();
			e.Handled = true;
		}

		/// <summary>
		///     Closes the compiled gate until the custom code has been compiled again.
		/// </summary>
		/// <param name="sender">The object that generated the event.</param>
		/// <param name="e">Data about the event.</param>
		private void CustomCodeConfiguration_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.compiledGate.Reset();
		}

		private void CustomCodeControlVm_LanguageChanged(object sender, LanguageChangedEventArgs e)
		{
			switch (e.NewLanguage)
			{
				// Switching language swaps in the matching templates. Every language other than VB
				// uses the C# templates.
				case Language.VisualBasic:
				{
					this.customCodeControlVm.PrimaryClassCode = this.PrimaryVbTemplate;
					this.customCodeControlVm.SecondaryClassCode = this.SecondaryVbTemplate;
					break;
				}
				default:
				{
					this.customCodeControlVm.PrimaryClassCode = this.PrimaryCSharpTemplate;
					this.customCodeControlVm.SecondaryClassCode = this.SecondaryCSharpTemplate;
					break;
				}
			}
		}

		#endregion
	}
}
