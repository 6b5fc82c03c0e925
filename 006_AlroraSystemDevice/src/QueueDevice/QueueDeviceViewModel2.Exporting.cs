/*
 * Exports queue messages in two ways: one copies every message matched by the current query into
 * another queue through the host proxy, and the other writes the selected messages to a single
 * framed file or to one file per message. Both ask for confirmation in a modal dialog first and
 * return quietly if it is not accepted. Once work starts, both set IsExportOrCopyInProgress and
 * clear it in a finally block, and both show failures in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Data;
using System.Windows.Automation.Peers;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Alrora.Core;
using Alrora.Queue.Entity;
using Alrora.Share;

namespace Alrora.SystemDevice.QueueDevice
{
	public partial class QueueDeviceViewModel2 : ViewModelBase, IQueueDeviceUI
	{
		#region Exporting
		/// <summary>
		/// Does nothing unless the parameter is a QueueInfoContainer, which supplies the target
		/// queue's display name and key.
		/// </summary>
		private async void ExportMessages(object parameter)
		{
			QueueInfoContainer qic = parameter as QueueInfoContainer;

			if (qic != null)
			{
				string queryDateString = this.QueryParameterDateRange.ToString().Replace("_", " ");
				// For a custom range, the enum name is replaced by the explicit start and end,
				// both formatted to the minute and joined by an arrow.
				if (this.QueryParameterDateRange == DateRangesWithCustomAndAll.Custom)
					queryDateString = this.CustomStartDate.ToString("yyyy-MM-dd HH:mm") + " -> " + this.CustomEndDate.ToString("yyyy-MM-dd HH:mm");

				// Only filters holding non-blank text are added to the summary, one tab-separated
				// line each.
				string msg = String.Format("Queue:\t{0}\nDates:\t{1}", this.QueryParameterQueueType, queryDateString);
				if (!string.IsNullOrWhiteSpace(QueryParameterCorrId))
					msg += string.Format("\nCorrelation Id:\t{0}", this.QueryParameterCorrId);
				if (!string.IsNullOrWhiteSpace(this.QueryParameterDBKey))
					msg += string.Format("\nDBKey Id:\t{0}", this.QueryParameterDBKey);
				if (!string.IsNullOrWhiteSpace(this.QueryParameterExamId))
					msg += string.Format("\nExam Id:\t{0}", this.QueryParameterExamId);
				if (!string.IsNullOrWhiteSpace(this.QueryParameterKeywords))
					msg += string.Format("\nKeywords:\t{0}", this.QueryParameterKeywords);
				if (!string.IsNullOrWhiteSpace(this.QueryParameterMessageId))
					msg += string.Format("\nMessage Id:\t{0}", this.QueryParameterMessageId);
				if (!string.IsNullOrWhiteSpace(this.QueryParameterMessageType))
					msg += string.Format("\nMessage Type:\t{0}", this.QueryParameterMessageType);
				if (!string.IsNullOrWhiteSpace(this.QueryParameterPatientId))
					msg += string.Format("\nPatient Id:\t{0}", this.QueryParameterPatientId);
				
				YesDialog dialog = new YesDialog
				{
					MessageText = String.Format("Copy all messages returned by the current query to {0}?\n\n{1}", qic.Name, msg),
					SizeToContent = SizeToContent.Height,
					Title = "Copy Message(s)?"
				};
				var dialogResult = dialog.ShowDialog();
				// A null result from closing the dialog counts as a cancel.
				if (!dialogResult.HasValue || dialogResult == false)
				{
					return;
				}

				// The progress bar is added before the try so that the finally block can always
				// remove it.
				FrameworkElement fe = DeviceUIParams.ProgressBars.AddWithReturn(WPFHelpers.CreateIndeterminateProgressBar());

				try
				{
					this.IsExportOrCopyInProgress = true;

					IProxyHost hostProxy = ServiceProvider.GetInstance<IProxyHost>();

					// If no IProxyHost is registered, nothing is copied and no error is shown,
					// though the progress state is still reset.
					if (!(hostProxy is null))
					{
						this.NotifyText = "Copying Messages...";
						await hostProxy.CopyMessagesToQueueAsync(this.GetQueryParameters(), qic.Key);
					}
				}
				catch (Exception exp)
				{
					this.DisplayErrorDialog(exp);
					// This return still runs the finally block, so cleanup happens on failure too.
					return;
				}
				finally
				{
					DeviceUIParams.ProgressBars.Remove(fe);
					this.NotifyText = string.Empty;
					this.IsExportOrCopyInProgress = false;
				}
			}
		}

		private async void ExportAllMessages(string exportFile, bool viewInHl7Spy, bool viewerProcessedXml)
		{
			StreamWriter sw = null;

			try
			{
				this.IsExportOrCopyInProgress = true;

				// An empty or null exportFile falls back to a fresh temporary file name.
				string exportFileName = System.IO.Path.GetTempFileName();
				if (!string.IsNullOrEmpty(exportFile))
					exportFileName = exportFile;

				Message firstMsg = this.SelectedMessages.FirstOrDefault();

				if (firstMsg != null)//This check is here so that theoretically if it makes it past that first if statement that a message was selected it would still be able to export
													// even if the messages is deleted between the time they chose export and the time they get to this dialog.
				{
					// The format is judged from the first selected message only, and every message
					// then gets the same frames.
					bool isHL7 = firstMsg.MessageData.PluginClassName == "Alrora.Share.HL7MessageFactory";

					// These defaults are escaped text that seeds the dialog; the hex the user
					// confirms is decoded into bytes below.
					string flushTerminator = isHL7 ? "\\0x1C\\0x0D" : "\\n\\n";
					string flushStarter = isHL7 ? "\\0x0B" : "";

					ExportMessageDialog exportMessageDialog = new ExportMessageDialog(flushStarter, flushTerminator, exportFileName, false);
					exportMessageDialog.Owner = Application.Current.MainWindow;

					var dialogResult = exportMessageDialog.ShowDialog();
					if (!dialogResult.HasValue || dialogResult == false)
						return;

					byte[] startFrameBytes = HexString.DecodeToArray(exportMessageDialog.StartFrame);
					byte[] endFrameBytes = HexString.DecodeToArray(exportMessageDialog.EndFrame);
					
					Action<byte[], string, byte[], int> WriteToFile;

					if (exportMessageDialog.FilePerMessage)
					{
						// In per-message mode the frame bytes are ignored, and each message goes
						// to "{index}_{name}" in the export file's directory.
						string dir = System.IO.Path.GetDirectoryName(exportFileName);
						string name = System.IO.Path.GetFileName(exportFileName);
						
						WriteToFile = (startFrame, message, endFrame, i) =>
						{
							File.WriteAllText(System.IO.Path.Combine(dir, string.Format("{0}_{1}", i, name)), message);
						};
					}
					else
					{
						// FileShare.ReadWrite lets other processes open the file while it is being
						// written; the writer is disposed in the finally block.
						sw = new StreamWriter(new FileStream(exportFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
						
						WriteToFile = (startFrame, message, endFrame, i) =>
						{
							Stream stream = sw.BaseStream;
							stream.Write(startFrame, 0, startFrame.Length);
							sw.Write(message);
							// The flush pushes the buffered message text out before the end frame
							// is written directly to the base stream, which keeps the bytes in
							// order.
							sw.Flush();
							sw.BaseStream.Write(endFrame, 0, endFrame.Length);
						};
					}
					
					int count = 0;
					// Messages are written in MessageId order, and the index used in per-message
					// file names starts at 0.
					foreach (Message msg in this.SelectedMessages.OrderBy(m => m.MessageId))
					{
						string msgStr;
						try
						{
							await this.LoadMessageObjectAsync(msg);

							if (viewerProcessedXml)
							{
								object message = this.GetSourceXml(msg);
								Type type = message.GetType();
								msgStr = MessageFactory.GlobalInstance.Serialize(message, ref type);
							}
							else
							{
								Type type = msg.Object.GetType();
								msgStr = MessageFactory.GlobalInstance.Serialize(msg.Object, ref type);
							}
						}
						catch (Exception e)
						{
							// A message that fails to load or serialize is replaced by this error
							// text, so the rest of the export continues.
							msgStr = string.Format("Couldn't export message to the export stream. Message index {0}: {1}", msg.MessageId, e.GetExceptionChain());
						}

						WriteToFile(startFrameBytes, msgStr, endFrameBytes, count);
						// Drops the object loaded above before the next message is loaded.
						msg.ClearMessageObject();
						count++;
					}
					if (count == 0)
						return;

					// HL7 Spy is launched only for a single combined file, because in per-message
					// mode exportFileName itself is never written.
					if (!exportMessageDialog.FilePerMessage && viewInHl7Spy)
						HL7SpyHelper.LaunchHl7Spy($"-lf=\"{exportFileName}\" -e");
				}
			}
			catch (Exception ex)
			{
				MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok,
					"Operation Failed: {0}", ex.GetExceptionChain());
			}
			finally
			{
				// sw stays null in per-message mode or when the dialog is cancelled, hence the
				// null-conditional dispose.
				sw?.Dispose();
				this.IsExportOrCopyInProgress = false;
			}
		}
    #endregion
  }
}
