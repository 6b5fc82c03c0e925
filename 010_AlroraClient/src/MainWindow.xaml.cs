/*
 * Code-behind for the client's main WPF window. It creates a MainWindowVm as the DataContext and
 * forwards most UI events to it: drag and drop of .eldetor files into the import dialog, keyboard
 * shortcuts, left-bar and tab selection, and the credential fields. Most handlers walk the same
 * chain, SelectedServer → SelectedGroup → SelectedTab, and return early when a link is null. The
 * window also manages layout itself. It rescales tab widths to fit the window, drives the channel
 * row height through a multi-binding that a grid splitter can temporarily override, and restores
 * and saves its placement through ClientSettings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Logger;

namespace Alrora.Client
{
	public partial class MainWindow : WindowBase, System.Windows.Forms.IWin32Window
	{
		#region Instance members

		static readonly ILogger Logger = LogManager.GetLogger("MainWindow");
		private readonly MainWindowVm m_Vm;
		public static Guid SelectDeviceOnRestart;
		public static bool ShouldRestartClientOnExit;
		public static bool RestartWithAdminPriviliges;
		public static bool RestartWithDelay;
		public static bool RestartWithPluginFlush;

		public MainWindow()
			:base()
		{
			// The view model is created before InitializeComponent, so XAML bindings resolve
			// against it from the start. It must also exist before the converter lambdas and the
			// row-height binding below, which dereference m_Vm.
			DataContext = m_Vm = new MainWindowVm(this, ((App)Application.Current).StartupEventArgs);

			InitializeComponent();

			RegisterConverters();
			SetChannelRowHeightBinding();
			// Events raised before the window is loaded are ignored. Only a width change
			// re-measures the tabs, because the tab strip's width budget depends on nothing else.
			SizeChanged += (oSc, eSc) =>
			{
				if (!IsLoaded)
					return;

				if (eSc.WidthChanged)
				{
					SizeTabs();
				}
			};
			
			// Tabs are re-measured whenever a binding on TabsList reports a target update, such as
			// a change to the bound tab collection.
			TabsList.TargetUpdated += (oTu, eTu) =>
			{
				SizeTabs();
			};

			//Enabling drop operations on this window
			AllowDrop = true;

			// Create handlers for this window's drag & drop events
			DragOver += OnDragOver;
			Drop += OnDrop;

			//When searchbar got focused, clear it.
			SearchTextBox.GotFocus += (o, e) =>
			{
				m_Vm.SearchText = string.Empty;
			};
		}

		private ChannelsRowHeightConverter m_ChannelsRowHeightConverter;

		private void RegisterConverters()
		{
			// Both converters are shared singletons whose lookup function is injected here. The
			// device key is resolved through the selected server's StatsCache, then matched by key
			// against that server's plugins or channels. Null is returned when the device or its
			// plugin or channel is not found.
			DeviceKeyToPluginNameConverter.Instance.GetPluginNameByDeviceKeyFunc = (d) =>
			{
				DeviceStateInfo deviceState;
				if (m_Vm.SelectedServer.StatsCache.DeviceStates.TryGetValue(d, out deviceState))
				{
					var plugin = m_Vm.SelectedServer.Plugins.FirstOrDefault(p => p.PluginKey == deviceState.PluginKey);
					if (plugin != null)
					{
						return plugin.DisplayName;
					}
				}

				return null;
			};

			DeviceKeyToChannelNameConverter.Instance.GetChannelNameByDeviceKeyFunc = d =>
			{
				DeviceStateInfo deviceState;
				if (m_Vm.SelectedServer.StatsCache.DeviceStates.TryGetValue(d, out deviceState))
				{
					var channel = m_Vm.SelectedServer.Channels.FirstOrDefault(c => c.ChannelKey == deviceState.ChannelKey);
					if (channel != null)
					{
						return channel.ChannelName;
					}
				}

				return null;	
			};
		}

		/// <summary>
		/// Saved placement is applied once the window's native handle exists. A null setting keeps
		/// the default placement. Any failure is only logged at Info level, so a bad stored value
		/// never blocks startup.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			try
			{
				string placement = ClientSettings.GetWindowStartupParameters();
				if (placement == null)
					return;

				this.SetPlacement(placement);
			}
			catch (Exception ex)
			{
				Logger.Info(string.Format("Failed to load window startup parameters from application configuration: {0}", ex.GetExceptionChain(false)));
			}
		}

		/// <summary>
		/// The view model may cancel the close. Placement is saved only when the window really
		/// closes, so a cancelled close leaves the stored value untouched.
		/// </summary>
		private void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			m_Vm.OnClose(e);

			if (e.Cancel) return;

			ClientSettings.SetWindowStartParameters(this.GetPlacement());
		}

		/// <summary>
		/// The Copy effect is shown only if at least one dropped path ends in .eldetor
		/// (case-insensitive) and a non-system tab is selected. Otherwise the cursor shows the drop
		/// as not allowed.
		/// </summary>
		private void OnDragOver(object sender, DragEventArgs e)
		{
			// Initially set to not allowed
			e.Effects = DragDropEffects.None;

			// Check for FileDrop data format
			if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;

			var filePaths = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (filePaths == null) return;

			// Check for file extension
			if (filePaths.FirstOrDefault(f => f.EndsWith(".eldetor", StringComparison.InvariantCultureIgnoreCase)) == null) return;

			// Allow drop?
			if (m_Vm.SelectedServer != null && m_Vm.SelectedServer.SelectedGroup != null &&
				m_Vm.SelectedServer.SelectedGroup.SelectedTab != null && !m_Vm.SelectedServer.SelectedGroup.SelectedTab.IsSystemTab)
			{
				e.Effects = DragDropEffects.Copy;
			}
		}

		private void OnDrop(object sender, DragEventArgs e)
		{
			// Check for FileDrop data format
			if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;

			// Files without the .eldetor extension are skipped silently. If a system tab is
			// selected, the group's first tab becomes the import target instead.
			foreach (string filePath in (string[])e.Data.GetData(DataFormats.FileDrop))
			{
				if (filePath.ToLowerInvariant().EndsWith(".eldetor"))
				{
					var serverViewModel = m_Vm.SelectedServer;
					if (serverViewModel != null && serverViewModel.SelectedGroup.SelectedTab != null)
					{
						if (serverViewModel.SelectedGroup.SelectedTab.IsSystemTab)
							serverViewModel.SelectedGroup.SelectedTab = serverViewModel.SelectedGroup.FirstTab;

						if (serverViewModel.SelectedGroup.SelectedTab == null)
							return;	//Channel import to a null tab is not possible

						// Each .eldetor file opens its own modal import dialog, one after another.
						ImportDialog importWindow = new ImportDialog(filePath, serverViewModel, ImportTargetTypes.Tab, false)
						{ Owner = Application.Current.MainWindow };
						importWindow.ShowDialog();
					}
				}
			}
		}

		/// <summary>
		/// The converter is created lazily, and the same instance is reused when the row-height
		/// binding is rebuilt after a splitter drag.
		/// </summary>
		private ChannelsRowHeightConverter ChannelsRowHeightConverter
		{
			get { return m_ChannelsRowHeightConverter ?? (m_ChannelsRowHeightConverter = new ChannelsRowHeightConverter()); }
		}

		private void SetChannelRowHeightBinding()
		{
			// Changing any of these sources re-runs the converter: window and server-bar heights,
			// tab channel list, manual size mode and stored pane height, loading state, docking
			// state, visible channel count, and the selected channel's expansion. Calling this
			// again replaces the row's previous binding.
			var binding = new MultiBinding()
			{
				Converter = ChannelsRowHeightConverter
			};
			binding.Bindings.AddRange(new[]
			{
				new Binding("MainWindow.ActualHeight"),
				new Binding("ActualHeight") { ElementName = "ServerBar", Mode = BindingMode.OneWay },
				new Binding("SelectedServer.SelectedGroup.SelectedTab.Channels"),
				new Binding("SelectedServer.SelectedGroup.SelectedTab.IsManualSizeMode"),
				new Binding("SelectedServer.SelectedGroup.SelectedTab.ChannelPaneHeight"),
				new Binding("SelectedServer.IsLoading"),
				new Binding("IsDeviceAreaFloating"),
				new Binding("SelectedServer.SelectedGroup.SelectedTab.ChannelsView.Count"),
				new Binding("SelectedServer.SelectedGroup.SelectedTab.SelectedChannel.IsExpanded") 
			});
			ChannelsRow.SetBinding(RowDefinition.HeightProperty, binding);
		}

		private void GridSplitter_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (m_Vm == null || m_Vm.SelectedServer == null || m_Vm.SelectedServer.SelectedGroup == null ||
				m_Vm.SelectedServer.SelectedGroup.SelectedTab == null)
				return;

			// Before the drag starts, the current rendered height is stored on the tab and manual
			// size mode is switched on for it.
			m_Vm.SelectedServer.SelectedGroup.SelectedTab.ChannelPaneHeight = new GridLength(ChannelsRow.ActualHeight);
			m_Vm.SelectedServer.SelectedGroup.SelectedTab.IsManualSizeMode = true;
		}

		/// <summary>
		/// During a drag the GridSplitter writes the row's Height directly, which replaces the
		/// binding. On release the final height is stored on the tab and the binding is reattached
		/// so layout is again driven by the converter. Nothing happens unless the press handler
		/// turned manual mode on.
		/// </summary>
		private void GridSplitter_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (m_Vm == null || m_Vm.SelectedServer == null || m_Vm.SelectedServer.SelectedGroup == null ||
				m_Vm.SelectedServer.SelectedGroup.SelectedTab == null || !m_Vm.SelectedServer.SelectedGroup.SelectedTab.IsManualSizeMode) return;

			m_Vm.SelectedServer.SelectedGroup.SelectedTab.ChannelPaneHeight = new GridLength(ChannelsRow.ActualHeight);
			SetChannelRowHeightBinding();
		}

		private void DockSite_WindowStateChanged(object sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowStateChangedEventArgs e)
		{
			// Only the transition to Docked is handled here. The floating flag is set in
			// ToggleDockFloat.
			if (e.NewValue == ActiproSoftware.Windows.Controls.Docking.DockingWindowState.Docked)
			{
				m_Vm.IsDeviceAreaFloating = false;
				DeviceUIPopup.HasTitleBar = false;
			}
		}

		private void ToggleDockFloat(object sender, MouseButtonEventArgs e)
		{
			// When floating, the area is only docked here. The flag is cleared later by
			// DockSite_WindowStateChanged once the docking state reports Docked.
			if (m_Vm.IsDeviceAreaFloating)
			{
				DeviceUIPopup.Dock();
				return;
			}

			DeviceUIPopup.Float();
			DeviceUIPopup.HasTitleBar = true;

			m_Vm.IsDeviceAreaFloating = !m_Vm.IsDeviceAreaFloating;
		}

		public void OnTabNameChanged(TabVm tabVm)
		{
			SizeTabs();
		}
		
		public void OnTabCountChanged(GroupVm groupVm)
		{
			SizeTabs();
		}

		private void SizeTabs()
		{
			// The calculation runs deferred through DispatchBackground, so it sees the current
			// layout. Hidden, system and search tabs are excluded from the width budget.
			DispatchBackground(() =>
			{
				try
				{
					if (m_Vm == null || m_Vm.SelectedServer == null ||
						m_Vm.SelectedServer.SelectedGroup == null)
						return;

					var tabs = m_Vm.SelectedServer.SelectedGroup.Tabs.Where(t => !t.IsHiddenTab && !t.IsSystemTab && !t.IsSearchTab).ToList();
					var actualWidth = ActualWidth;

					//Reduce left margin, paddings and borders
					var containerMargins = TabsContainer.Margin.Left + TabsContainer.Margin.Right;
					actualWidth -= containerMargins;
					
					//Reduce move left, move right & close command
					var commandWidth = (tabs.Count + 1) * (14); // 2+12 = Close and move right
					// The first term reserves 14 px per tab plus one extra slot, and the second
					// reserves 8 px per tab. With four tabs that is 70 px and 32 px.
					actualWidth -= commandWidth;

					var tabNamesWidth = tabs.Count * 8;
					actualWidth -= tabNamesWidth;

					var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);

					//measure each tab
					var desiredTabWidth = 0.0d;
					foreach (var tab in tabs)
					{
						// Create the initial formatted text string.
						var formattedText = new FormattedText(
							string.Format("{0} ({1})", tab.TabEntity.Name, tab.Channels.Count),
							System.Globalization.CultureInfo.CurrentCulture,
							FlowDirection.LeftToRight,
							typeface,
							FontSize,
							Brushes.Black);

						tab.DesiredWidth = formattedText.Width;
						desiredTabWidth += tab.DesiredWidth;
					}

					// Example: width 1000, margins 20, four tabs leaves 1000-20-70-32 = 878. If
					// the measured labels total 1200, the scale is about 0.73, so a 300 px label
					// gets about 219 px. A 20 px label would get about 14.6, which is clamped up
					// to 18. With no tabs the total is zero and the double division gives
					// infinity, which Math.Min caps at 1.
					var scaleFactor = Math.Min(1.0, actualWidth / desiredTabWidth);

					tabs.ForEach(t =>
					{
						// A scale of 1 or more means everything fits, so the width is left
						// uncapped with PositiveInfinity.
						t.TabWidth = scaleFactor >= 1.0 ? double.PositiveInfinity : Math.Max(t.DesiredWidth * scaleFactor, 18);
					});

					//Calc the min width
					MinWidth = containerMargins + commandWidth + (tabs.Count * 18);
				}
				catch (Exception ex)
				{
					Logger.WarnFormat(5730, "Tab scaling failed: {0}", ex.GetExceptionChain(false));
				}
			});
		}

		/// <summary>
		/// This static accessor reaches the instance through Application.Current.MainWindow. It
		/// returns Guid.Empty when the main window is not a MainWindow or when any link down to the
		/// selected device is null.
		/// </summary>
		public static Guid SelectedDeviceKey
		{
			get
			{
				var mainWin = Application.Current.MainWindow as MainWindow;
				if (mainWin == null)
					return Guid.Empty;

				var vm = mainWin.m_Vm;
				if (vm.SelectedServer == null || vm.SelectedServer.SelectedGroup == null || vm.SelectedServer.SelectedGroup.SelectedTab == null ||
					vm.SelectedServer.SelectedGroup.SelectedTab.SelectedChannel == null || vm.SelectedServer.SelectedGroup.SelectedTab.SelectedChannel.SelectedDevice == null)
				{
					return Guid.Empty;
				}

				return vm.SelectedServer.SelectedGroup.SelectedTab.SelectedChannel.SelectedDevice.DeviceKey;
			}
		}

		public void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.OriginalSource is MainWindowVm)
				return;

			// Ctrl+G and Ctrl+D open the group and server drop-downs. Ctrl+Shift+F switches the
			// left bar to search and selects the group's search tab. Ctrl+F alone selects and
			// focuses the search box. Any other key, including other Ctrl combinations, goes to
			// the view model.
			if (e.KeyboardDevice.IsKeyDown(Key.LeftCtrl) || e.KeyboardDevice.IsKeyDown(Key.RightCtrl))
			{
				switch (e.Key)
				{
					case Key.G:
						// Focusing and opening the popup are queued so they run after the current
						// key event has finished routing.
						Dispatcher.BeginInvoke(new Action(() =>
						{
							groupCombo.Focus();
							groupCombo.popBtn.IsPopupOpen = true;
						}));
						e.Handled = true;
						return;
					case Key.D:
						Dispatcher.BeginInvoke(new Action(() =>
						{
							serverCombo.Focus();
							serverCombo.popBtn.IsPopupOpen = true;
						}));
						e.Handled = true;
						return;
					case Key.F:
						if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
						{
							m_Vm.PrimarySelection = PrimarySelection.LeftBar;
							m_Vm.SystemSelection = SystemSelection.Search;
							m_Vm.SearchText = string.Empty;
							if (m_Vm.SelectedServer != null && m_Vm.SelectedServer.SelectedGroup != null)
								m_Vm.SelectedServer.SelectedGroup.SelectedTab = m_Vm.SelectedServer.SelectedGroup.SearchTab;
						}
						else
						{
							Dispatcher.BeginInvoke(new Action(() =>
							{
								SearchTextBox.SelectAll();
								SearchTextBox.Focus();

							}), System.Windows.Threading.DispatcherPriority.Background);
						}
						e.Handled = true;
						return;
				}
			}

			m_Vm.KeyPressed(e);
		}

		IntPtr System.Windows.Forms.IWin32Window.Handle
		{
			// A new WindowInteropHelper supplies the native handle, so WinForms APIs expecting an
			// IWin32Window owner can use this window.
			get { return new System.Windows.Interop.WindowInteropHelper(this).Handle; }
		}

		#endregion

		private void ConnectionPassword_OnPasswordChanged(object sender, RoutedEventArgs e)
		{
			if (m_Vm == null || m_Vm.SelectedServer == null || m_Vm.SelectedServer.ServerEntity == null)
				return;

			// The password is copied as a SecureString into the selected server's entity on every
			// change.
			m_Vm.SelectedServer.ServerEntity.Password = ((PasswordBox)sender).SecurePassword;
		}

		private void UserCredentials_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (((Border)sender).Visibility == Visibility.Visible && m_Vm != null)
			{
				// Focus is queued at Background priority so the border is laid out before Focus is
				// called. The password box is always cleared. Focus goes to the user name field
				// when no default user is set, otherwise to the password field.
				Dispatcher.BeginInvoke(new Action(() =>
					{
						if (string.IsNullOrWhiteSpace(m_Vm.SelectedServer.ServerEntity.DefaultUser))
						{
							ConnectionPassword.Clear();
							ConnectionUser.Focus();
						}
						else
						{
							ConnectionPassword.Clear();
							ConnectionPassword.Focus();
						}

					}), System.Windows.Threading.DispatcherPriority.Background);
			}
		}

		private void SearchTextBox_OnItemsSelected(object sender, Aviad.WPF.Controls.ItemsSelectedEventArgs e)
		{
			// Only the first result whose channel is found is jumped to; the loop then breaks. The
			// group's channels are loaded first, because the search below looks them up by key.
			foreach (var result in e.SelectedItems.Cast<SearchResult>())
			{
				if (result != null)
				{
					//Load the UI if it wasn't loaded before
					if (!result.Tab.Group.AreChannelsLoaded)
						result.Tab.Group.Server.LoadGroupChannels(result.Tab.Group);

					var channelToJumpTo = result.Server.MainWindowVm.Channels.FirstOrDefault(c => c.ChannelEntity.ChannelKey == result.ChannelKey);
					if (channelToJumpTo != null)
					{
						m_Vm.SearchTextTopBar = string.Empty;
						channelToJumpTo.JumpToThis();
						m_Vm.PrimarySelection = PrimarySelection.RightBar;
						break;
					}
				}
			}
		}

		private void TabPath_MouseLeftDown(object sender, MouseButtonEventArgs e)
		{
			// Clicking a tab shape selects its TabVm directly. The event is marked handled so the
			// click stops there.
			var tabPath = sender as Path;
			if (tabPath != null)
			{
				var tab = tabPath.DataContext as TabVm;
				if (tab != null)
				{
					m_Vm.SelectedServer.SelectedGroup.SelectedTab = tab;
					e.Handled = true;
				}
			}
		}

		private void LeftBar_OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (m_Vm == null)
				return;

			m_Vm.PrimarySelection = PrimarySelection.LeftBar;

			// The section is chosen by whichever border is under the mouse. A click outside all
			// the listed borders selects Configuration.
			if (ServersBorder.IsMouseOver)
			{
				m_Vm.SystemSelection = SystemSelection.Servers;
			}
			else if (DashboardBorder.IsMouseOver)
			{
				m_Vm.SystemSelection = SystemSelection.Dashboards;
			}
			else if (GroupsBorder.IsMouseOver)
			{
				m_Vm.SystemSelection = SystemSelection.Groups;
			}
			else if (SearchBorder.IsMouseOver)
			{
				m_Vm.SystemSelection = SystemSelection.Search;
			}
			else if (EventsIconBorder.IsMouseOver)
			{
				m_Vm.SystemSelection = SystemSelection.Events;
			}
			else
			{
				m_Vm.SystemSelection = SystemSelection.Configuration;
			}
		}

		private void Tabs_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (m_Vm == null)
				return;

			// Any press on the tab strip moves primary selection to the right bar. If the search
			// tab is showing, the tab currently selected in the list becomes the selected tab
			// again.
			m_Vm.PrimarySelection = PrimarySelection.RightBar;

			if (TabsList.SelectedItem == null)
				return;

			//When choosing a tab from the list, revert back to normal tab.
			if (m_Vm.SelectedServer.SelectedGroup.SelectedTab == m_Vm.SelectedServer.SelectedGroup.SearchTab)
				m_Vm.SelectedServer.SelectedGroup.SelectedTab = (TabVm)TabsList.SelectedItem;
		}

		private void ImportChannelsButton_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var button = sender as Button;
			if (button == null)
				return;

			//Set the context menu parms
			button.ContextMenu.PlacementTarget = ImportChannelsButton;
			button.ContextMenu.DataContext = button.DataContext;
			button.ContextMenu.IsOpen = true;

			e.Handled = true;
		}
	}
}
