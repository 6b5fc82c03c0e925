using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;
using Alrora.Core;
using Alrora.Core.HL7;

namespace Alrora.MessageViewers
{
  public partial class Hl7Viewer : UserControlBase, IMessageViewer
  {
    public const int MaxPathLength = 1024;

    public static readonly DependencyProperty BindableHL7StringProperty = DependencyProperty.Register("BindableHL7String", typeof(string), typeof(Hl7Viewer), new PropertyMetadata((o, args) => ((Hl7Viewer)o).Hl7String = (string)args.NewValue));

    private bool m_IsInternalChange;
    private static HL7Standard m_Hl7Info;
    private HL7Path m_PreviouslySelectedPath;
    private object m_Message;
    private string m_Hl7String;
    private string m_ParseError = string.Empty;
    private HL7Message.DifferenceResults m_Diff;
    private ObservableCollection<Hl7CollapsedRegion> m_CollapsedRegions;
    private string m_NodeTooltip;
    private HL7Subcomponent m_SelectedNode;
    private HL7Subcomponent m_MouseOverNode;
    private bool m_IsMousePopup;
    private double m_PopupXOffset;
    private double m_PopupYOffset;
    private bool m_TooltipIsVisible;
    /// <summary>
    /// Each region's placeholder is tested against its own TagOffset, taken from text that already
    /// held every lower-ID placeholder. Walking the IDs from highest to lowest undoes the regions
    /// in the reverse of the order they were made, so later ones are removed first. Example: an
    /// 8-character placeholder at TagOffset 100 that stands for 2000 characters moves viewer offset
    /// 120 to message offset 2112.
    /// </summary>
    private double m_MarginWidth;
    private Timer m_PopupTimer;
    private Hl7Viewer m_SynchronizeSelectionWith;

    public Hl7Viewer()
    {
      InitializeComponent();

      if (m_Hl7Info == null) m_Hl7Info = HL7Standard.Create();

      HL7Editor.Document.Language = new HL7Viewer2.HL7Lang();
    }

    public event EventHandler MessageChanged;

    public object Message
    {
      get { return m_Message; }
      set
      {
        if (!object.Equals(m_Message, value))
        {
          if (SelectedNode != null) m_PreviouslySelectedPath = SelectedNode.Path;
          var newHL7Message = value as HL7Message;
          // Other non-HL7 values are ignored and the current message is kept; null or an empty
          // string (the text was cleared) clears it.
          if (newHL7Message == null && value != null && !Equals(value, string.Empty)) return;

          m_Message = newHL7Message;
          if (newHL7Message != null) newHL7Message.UpdateOffsets();

          RaisePropertyChanged("Message");
          // A change that came from typed text must not rebuild the string, or the caret and the
          // text would be replaced while the user edits.
          if (!m_IsInternalChange) { if (newHL7Message != null) SetHl7String(newHL7Message); else Hl7String = string.Empty; }

          if (MessageChanged != null) MessageChanged.Invoke(this, new EventArgs());
          // The selection is restored by path on the new message, because node objects from the
          // old message do not carry over. The path is captured before the new message replaces
          // the old one.
          if (!m_PreviouslySelectedPath.IsEmpty()) SelectedNode = newHL7Message == null ? null : newHL7Message.GetSubComponentFromPath(m_PreviouslySelectedPath, false);

          TooltipIsVisible = false;
        }
      }
    }

    public event EventHandler<NodeChangedEventArgs> SelectedNodeChanged;

    public string Hl7String
    {
      get { return m_Hl7String; }
      set
      {
        if (m_Hl7String != value)
        {
          m_Hl7String = value;
          RaisePropertyChanged("Hl7String");
          GetHl7Message(value);

          BindableHL7String = value;
        }
      }
    }

    public string BindableHL7String
    {
      get { return (string)GetValue(BindableHL7StringProperty); }
      set { SetValue(BindableHL7StringProperty, value); }
    }


    public string ParseError
    {
      get { return m_ParseError; }
      set
      {
        if (m_ParseError != value)
        {
          m_ParseError = value;
          RaisePropertyChanged("ParseError");
        }
      }
    }

    public HL7Message.DifferenceResults Diff
    {
      get { return m_Diff; }
      set
      {
        if (!ReferenceEquals(m_Diff, value))
        {
          m_Diff = value;
          RaisePropertyChanged("Diff");
          if (DiffChanged != null) DiffChanged.Invoke(this, new EventArgs());
        }
      }
    }

    public event EventHandler DiffChanged;

    public ObservableCollection<Hl7CollapsedRegion> CollapsedRegions
    {
      get { return m_CollapsedRegions ?? (m_CollapsedRegions = new ObservableCollection<Hl7CollapsedRegion>()); }
    }

    void OnOtherViewerSelectedNodeChanged(object sender, NodeChangedEventArgs e)
    {
      var message = Message as HL7Message;
      if (message == null) return;

      // The selection is taken only when the path differs, so two viewers that mirror each other
      // do not keep re-raising the change.
      if (e.NewNode != null && (SelectedNode == null || SelectedNode.Path != e.NewNode.Path))
      {
        SelectedNode = message.GetSubComponentFromPath(e.NewNode.Path, false);
        if (SelectedNode == null) return;
        // An offset of zero is only genuine for the first MSH node. Any other node at zero means
        // offsets were never computed.
        if (SelectedNode.Offset == 0 && SelectedNode.Path.HL7PathString != "MSH-0")
        {
          //Looks like we are in the paste-from-... scenario so the offsets are not calculated at this point.  Calculate them now.
          message.UpdateOffsets();
        }
        HL7Editor.ActiveView.Scroller.ScrollIntoView(HL7Editor.ActiveView.OffsetToPosition(SelectedNode.Offset), true);
      }
    }

    public string NodeTooltip
    {
      get { return m_NodeTooltip; }
      set
      {
        if (m_NodeTooltip != value)
        {
          m_NodeTooltip = value;
          RaisePropertyChanged("NodeTooltip");
        }
      }
    }

    public HL7Subcomponent SelectedNode
    {
      get { return m_SelectedNode; }
      set
      {
        if (!ReferenceEquals(m_SelectedNode, value))
        {
          m_SelectedNode = value;
          RaisePropertyChanged("SelectedNode");
          SetNodeTooltip(value);

          if (SelectedNodeChanged != null) SelectedNodeChanged.Invoke(this, new NodeChangedEventArgs(value));
        }
        else
          DelayHidePopup();
      }
    }

    public HL7Subcomponent MouseOverNode
    {
      get { return m_MouseOverNode; }
      set
      {
        if (!ReferenceEquals(m_MouseOverNode, value))
        {
          m_MouseOverNode = value;
          RaisePropertyChanged("MouseOverNode");
          SetNodeTooltip(value, true);
        }
      }
    }

    public bool IsMousePopup
    {
      get { return m_IsMousePopup; }
      set
      {
        if (m_IsMousePopup != value)
        {
          m_IsMousePopup = value;
          RaisePropertyChanged("IsMousePopup");
        }
      }
    }

    public double PopupXOffset
    {
      get { return m_PopupXOffset; }
      set
      {
        if (Math.Abs(m_PopupXOffset - value) > 0.5)
        {
          m_PopupXOffset = value;
          RaisePropertyChanged("PopupXOffset");
        }
      }
    }

    public double PopupYOffset
    {
      get { return m_PopupYOffset; }
      set
      {
        if (Math.Abs(m_PopupYOffset - value) > 0.5)
        {
          m_PopupYOffset = value;
          RaisePropertyChanged("PopupYOffset");
        }
      }
    }

    public bool TooltipIsVisible
    {
      get { return m_TooltipIsVisible; }
      set
      {
        if (m_TooltipIsVisible != value)
        {
          m_TooltipIsVisible = value;
          RaisePropertyChanged("TooltipIsVisible");
        }
      }
    }

    private void SetHl7String(HL7Message message)
    {

      var sb = new StringBuilder(message.ToString().Trim());

      CreateCollapsedRegions(message, sb);

      try
      {
        m_IsInternalChange = true;
        Hl7String = sb.ToString();
      }
      finally
      {
        m_IsInternalChange = false;
      }
    }

    private void GetHl7Message(string message)
    {
      try
      {
        // Text set by SetHl7String already matches Message, so reparsing it would loop and would
        // also reset the selection.
        if (m_IsInternalChange) return;
        //Set an internal change flag so if the Message property changes we don't recreate the HL7 string based on that change 
        m_IsInternalChange = true;

        if (string.IsNullOrEmpty(message))
        {
          Message = null;
          ParseError = string.Empty;
          // No placeholder is left in the text, so the regions of the old message must not be
          // injected into the next one typed or pasted.
          CollapsedRegions.Clear();
          return;
        }
        //Make sure any \r\n are converted to \r as HL7 does not support \n.
        var sb = new StringBuilder(message);
        // The editor may hold CRLF line breaks, while HL7 separates segments with CR only.
        sb.Replace("\r\n", "\r");

        InjectCollapsedRegions(sb);

        var newMessage = new HL7Message(sb.ToString());

        Message = newMessage;
        ParseError = string.Empty;
      }
      catch (Exception ex)
      {
        // When parsing fails, Message keeps the last good value and only ParseError reports the
        // problem.
        ParseError = ex.Message;
      }
      finally
      {
        m_IsInternalChange = false;
      }
    }

    private double GetMarginsWidth()
    {
      // The width is cached after the first nonzero measurement, so a later change of margin width
      // is not picked up.
      if (m_MarginWidth == 0d)
        m_MarginWidth = ((FrameworkElement)HL7Editor.ActiveView.Margins.First(m => m is EditorLineNumberMargin)).ActualWidth
                        + ((FrameworkElement)HL7Editor.ActiveView.Margins.First(m => m is EditorOutliningMargin)).ActualWidth;

      return m_MarginWidth;
    }

    private HL7Subcomponent GetNode(int offset)
    {
      if (Message == null || offset < 0) return null;

      var message = (HL7Message)Message;
      offset = ViewerOffsetToMessageOffset(offset);

      return message.GetNodeFromOffset(offset);
    }

    /// <summary>
    /// Account for translations between the original input version and the version with collapsed regions in normalizing
    /// the fetched offset between both
    /// </summary>
    /// <param name="offset"></param>
    /// <returns></returns>
    public int ViewerOffsetToMessageOffset(int offset)
    {
      foreach (var rgn in CollapsedRegions.OrderByDescending(c=> c.ID))
      {
        // Hit a collapsed region in the viewer means we need to adjust the offset to account for text in the message
        // that was hidden by being collapsed. The same calculation order is performed here as when the regions are created
        // to ensure proper offset recovery.
        if (offset>rgn.TagOffset+rgn.ReplacementText.Length)
          offset += rgn.Node.Value.Length - rgn.ReplacementText.Length; 
      }
      return offset;
    }

    /// <summary>
    /// Account for translations between the original input version and the version with collapsed regions in normalizing
    /// the fetched offset between both
    /// </summary>
    /// <param name="offset"></param>
    /// <returns></returns>
    public int MessageOffsetToViewerOffset(int offset)
    {

      foreach (var rgn in CollapsedRegions.OrderByDescending(c => c.ID))
      {
        // Hit a collapsed region in the viewer means we need to adjust the offset to account for text in the message
        // that was hidden by being collapsed. The same calculation order is performed here as when the regions are created
        // to ensure proper offset recovery.
        if (offset > rgn.TagOffset+ rgn.Node.Value.Length)
          offset -= rgn.Node.Value.Length - rgn.ReplacementText.Length; 
      }
      return offset;
    }


    private void ShellExecuteRegion(Hl7CollapsedRegion rgn)
    {
      try
      {
        ViewerHelpers.LaunchExternalViewer(rgn.Node.Value);
      }
      catch (Exception ex)
      {
        DisplayErrorDialog(ex);
      }
    }

    private void SetNodeTooltip(HL7Subcomponent sc, bool isSetByMouse = false)
    {
      // A keyboard-driven tooltip appears only while the editor view has focus. A tooltip driven
      // by the mouse appears regardless of focus.
      if (sc == null || (!isSetByMouse && !ReferenceEquals(Keyboard.FocusedElement, HL7Editor.ActiveView)))
      {
        NodeTooltip = null;
        TooltipIsVisible = false;
        return;
      }

      //May not be the same offset due to the injection of collapsed regions replacement text
      var offset = MessageOffsetToViewerOffset(sc.Offset);

      TextPosition tp = HL7Editor.ActiveView.OffsetToPosition(offset);
      TextBounds tb = HL7Editor.ActiveView.GetCharacterBounds(tp);

      // The character bounds are relative to the text area, so the margin width is added, and the
      // sum is scaled by zoom to reach control coordinates.
      PopupXOffset = (tb.Left + GetMarginsWidth()) * HL7Editor.ZoomLevel;
      PopupYOffset = ((tb.Top + tb.Height) + 2) * HL7Editor.ZoomLevel;
      IsMousePopup = isSetByMouse;

      NodeTooltip = GetToolTipContent(sc);
      TooltipIsVisible = true;

      if (IsMousePopup) return;

      //Only if the mouse was not the one driving the position of the tooltip should the tooltip be hidden automatically after a delay
      DelayHidePopup();
    }

    private void DelayHidePopup()
    {

      if (m_PopupTimer == null)
      {
        // The callback runs on a thread-pool thread and sets TooltipIsVisible from there.
        m_PopupTimer = new Timer((s) =>
        {
          TooltipIsVisible = false;
        });
      }

      TooltipIsVisible = true;
      //Whenever the selection changes, for any reason, re-start the timer with a 5 second delay
      m_PopupTimer.Change(TimeSpan.FromSeconds(5), TimeSpan.FromMilliseconds(-1));

    }

    private string GetToolTipContent(HL7Subcomponent sc)
    {
      var sb = new StringBuilder(string.Format("{0} - {1}\n[Length:{2}, Offset:{3}]",
                                               sc.Path.HL7PathString,
                                               m_Hl7Info.GetPathDescription("", sc.Path),
                                               sc.Value.Length,
                                               sc.Offset
      ));

      var hl7Table = m_Hl7Info.GetTable("", sc.Path);
      if (hl7Table != null)
        if (hl7Table.Contains(sc.Value)) sb.Append("\n" + sc.Value + " = " + hl7Table.MapValue(sc.Value));

      var dt = m_Hl7Info.GetDataTypeComponent(sc.Path);
      if (dt == null || dt.DataTypeName != "DTM") return sb.ToString();

      DateTime d;
      // Only the 8-digit date and 14-digit date-time forms are shown. Other DTM precisions are
      // left unlabelled.
      if (sc.Value.Length == 8 && DateTime.TryParseExact(sc.Value, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out d))
        sb.Append("\n" + d.ToLongDateString());
      else if (sc.Value.Length == 14 && DateTime.TryParseExact(sc.Value, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out d))
        sb.Append("\n" + d.ToLongDateString() + " " + d.ToShortTimeString());

      return sb.ToString();
    }

    #region IMessageViewer Members
    public bool IsReadOnly { get { return HL7Editor.Document.IsReadOnly; } set { HL7Editor.Document.IsReadOnly = value; } }

    public List<Type> HandledTypes
    {
      get { return new List<Type> { typeof(HL7Message) }; }
    }

    public void Dispose()
    {

    }

    public FrameworkElement Create()
    {
      return new Hl7Viewer();
    }

    public bool IsViewerForString(string message)
    {
      try
      {
        var newMessage = new HL7Message(message);
        return true;
      }
      catch
      {
        return false;
      }
    }

    //Usually provided by various Compare features, this tells the viewer what it is viewing is a delta of two messages and can be displayed accordingly. 
    //This is sperate from syncing two viewers. Sync'ing means selections are shared and scrolled synchronously.
    public object CompareTo { get; set; }
    public IMessageViewer SynchronizeSelectionWith
    {
      get { return m_SynchronizeSelectionWith; }
      set
      {
        if (!Equals(m_SynchronizeSelectionWith, value))
        {
          if (m_SynchronizeSelectionWith != null) m_SynchronizeSelectionWith.SelectedNodeChanged -= OnOtherViewerSelectedNodeChanged;

          m_SynchronizeSelectionWith = value as Hl7Viewer;
          RaisePropertyChanged("SynchronizeSelectionWith");


          if (m_SynchronizeSelectionWith == null) return;
          m_SynchronizeSelectionWith.SelectedNodeChanged += OnOtherViewerSelectedNodeChanged;
        }
      }
    }

    public string AsString
    {
      get
      {
        return Hl7String;
      }
    }
    #endregion

    #region Event Handlers

    void HL7Editor_OnViewSelectionChanged(object sender, ActiproSoftware.Windows.Controls.SyntaxEditor.EditorViewSelectionEventArgs e)
    {
      SelectedNode = GetNode(e.View.Selection.StartOffset);
    }


    private void HL7Editor_OnMouseMove(object sender, MouseEventArgs e)
    {

      var isCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

      // Hit testing is skipped entirely when Ctrl is up and there are no regions to hover.
      if (!isCtrlDown && !CollapsedRegions.Any())
      {
        MouseOverNode = null;
        return;
      }

      var pos = e.GetPosition(HL7Editor);
      pos.X -= GetMarginsWidth();

      var offset =
        HL7Editor.ActiveView.PositionToOffset(HL7Editor.ActiveView.LocationToPosition(pos));

      var isOverRegion = false;

      foreach (var rgn in CollapsedRegions)
      {

        // The test is inclusive at both ends, so the position just after a placeholder also counts
        // as over it.
        var r = offset >= rgn.TagOffset && !(offset > rgn.TagOffset + rgn.ReplacementText.Length);
        rgn.IsMouseOver = r;

        if (r) isOverRegion = true;
      }

      Mouse.OverrideCursor = isOverRegion ? Cursors.Hand : null;

      MouseOverNode = isCtrlDown ? GetNode(offset) : null;
    }

    void HL7Editor_OnMouseLeave(object sender, MouseEventArgs e)
    {
      MouseOverNode = null;
    }

    void HL7Editor_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {

      var rgn =
        CollapsedRegions.FirstOrDefault(
          r => r.IsMouseOver);

      // The event is not marked handled, so the click also reaches the editor.
      if (rgn == null) return;

      ShellExecuteRegion(rgn);
    }

    private void CreateCollapsedRegions(HL7Message message, StringBuilder sb)
    {
      // Clearing the regions here means placeholders from a previous message are never expanded
      // into the new text.
      CollapsedRegions.Clear();

      var nextId = 1;
      var currOffset = 0;
      foreach (var segment in message.Segments)
      {
        const int sizeTrigger = MaxPathLength;
        // Size is measured on the escaped text, but the removed span and the shrink both use the
        // unescaped Value length.
        foreach (var n in segment.AllNodes.Where(n => n.EscapedValue.Length > sizeTrigger))
        {

          string mime;
          try
          {
            var bytes = Convert.FromBase64String(n.Value);
            mime = MimeType.GetMimeFromBytes(bytes);
          }
          catch
          {
            mime = MimeType.GetMimeFromBytes(n.Value);
          }

          // The placeholder shows the ID, the MIME type, the original length and the first 20
          // characters in braces. The ID is what lets the later offset maps replay regions in
          // creation order.
          var replacement = string.Format("{{{0}:{1} {2}: {3}}}", nextId, mime, n.Value.Length, n.Value.Truncate(20, true));

          var rgn = new Hl7CollapsedRegion
          {
            Node = n,
            ReplacementText = replacement,
            Path = n.Path,
            Mime = mime,
            ID = nextId++,
            TagOffset = n.Offset - currOffset
          };

          // n.Offset is a position in the full message text. currOffset holds how much shorter the
          // text has become from earlier replacements, so the subtraction maps that position into
          // the partly collapsed builder.
          sb.Remove(n.Offset - currOffset, n.Value.Length);
          sb.Insert(n.Offset - currOffset, rgn.ReplacementText);

          // This assumes nodes come in increasing offset order within and across segments. If they
          // did not, the running shrink would be applied to the wrong positions.
          currOffset += n.Value.Length - rgn.ReplacementText.Length;

          CollapsedRegions.Add(rgn);


        }

      }
    }

    private void InjectCollapsedRegions(StringBuilder sb)
    {
      // Placeholders are swapped back in descending ID order, the reverse of the order in which they
      // were inserted. Each TagOffset is only valid while every earlier region is still
      // collapsed.
      foreach (var rgn in CollapsedRegions.OrderByDescending(c => c.ID))
      {
        sb.Remove(rgn.TagOffset, rgn.ReplacementText.Length);
        sb.Insert(rgn.TagOffset, rgn.Node.Value);
      }
    }

    private void HL7Editor_OnPasteDragDrop(object sender, ActiproSoftware.Windows.Controls.SyntaxEditor.PasteDragDropEventArgs e)
    {

      try
      {
        // The parse serves only as a test. If it throws, the pasted text is left exactly as it
        // was.
        var message = new HL7Message(e.Text);

        var sb = new StringBuilder(e.Text);
        CleanHL7(sb);
        e.Text = sb.ToString();
      }
      catch
      {
        //Not an HL7 message to be cleaned up, just use the original
      }
    }

    private void CleanHL7(StringBuilder sb)
    {
      // Removing every LF turns CRLF into CR. The repeated replace then folds runs of CR into one,
      // for example 4 CRs become 2 and then 1.
      sb.Replace("\n", "");

      int previousLength;
      do
      {
        previousLength = sb.Length;
        sb.Replace("\r\r", "\r");
      } while (sb.Length != previousLength);

      // One leading and one trailing CR are trimmed. A single-character text is left alone.
      if (sb.Length > 1)
      {
        if (sb[sb.Length - 1] == '\r') sb.Remove(sb.Length - 1, 1);
        if (sb[0] == '\r') sb.Remove(0, 1);
      }
    }
    #endregion
  }
}
