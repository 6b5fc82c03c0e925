using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Alrora.Core;
using Alrora.Core.HL7;

namespace Alrora.MessageViewers
{
    /// <summary>
    /// HL7 viewer that can be compared with another message (CompareTo) and paired with a second
    /// viewer so the selected path follows from one to the other. The taggers of the editor find
    /// it as their parent and read Message, CompareTo and the diff settings from it.
    /// </summary>
    public class HL7MessageViewer : UserControl, IMessageViewer
    {
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(object), typeof(HL7MessageViewer), new PropertyMetadata(null, (o, e) => ((HL7MessageViewer)o).OnMessageChanged()));

        public static readonly DependencyProperty CompareToProperty = DependencyProperty.Register("CompareTo", typeof(object), typeof(HL7MessageViewer), new PropertyMetadata(null));

        private readonly SyntaxEditor editor = new SyntaxEditor { IsReadOnly = true };
        private HL7MessageViewer pairedViewer;
        private Action<string, string> pathChanged;
        private HL7Subcomponent currentNode;

        public HL7MessageViewer()
        {
            Content = editor;
            editor.ViewSelectionChanged += (s, e) =>
            {
                var message = Message as HL7Message;
                if (message == null || ParseException != null) return;
                CurrentNode = message.GetNodeFromOffset(ViewerOffsetToMessageOffset(e.View.Selection.StartOffset));
            };
        }

        public HL7MessageViewer(HL7Message message) : this()
        {
            Message = message;
        }

        public event EventHandler MessageChanged;

        public event EventHandler CurrentNodeChanged;

        public object Message
        {
            get { return GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public object CompareTo
        {
            get { return GetValue(CompareToProperty); }
            set { SetValue(CompareToProperty, value); }
        }

        /// <summary>The parse error of the current text, null when it parsed.</summary>
        public Exception ParseException { get; private set; }

        /// <summary>The changes found between Message and CompareTo, set by the diff tagger.</summary>
        public List<ChangeEvent> DiffChanges { get; set; }

        public bool HighlightOnlyDeleted { get; set; }

        public bool SuspendDiff { get; set; }

        public bool IsDisposed { get; private set; }

        public bool IsReadOnly
        {
            get { return editor.IsReadOnly; }
            set { editor.IsReadOnly = value; }
        }

        public HL7Subcomponent CurrentNode
        {
            get { return currentNode; }
            set
            {
                if (currentNode == value) return;
                currentNode = value;
                CurrentNodeChanged?.Invoke(this, EventArgs.Empty);
                if (value != null && pairedViewer != null && !pairedViewer.syncing)
                {
                    syncing = true;
                    try
                    {
                        pairedViewer.SetSelectedPath(value.Path);
                        pathChanged?.Invoke(value.Path.ToString(), pairedViewer.CurrentNode != null ? pairedViewer.CurrentNode.Path.ToString() : string.Empty);
                    }
                    finally
                    {
                        syncing = false;
                    }
                }
            }
        }

        private bool syncing;

        public IMessageViewer SynchronizeSelectionWith
        {
            get { return pairedViewer; }
            set { pairedViewer = value as HL7MessageViewer; }
        }

        public List<Type> HandledTypes
        {
            get { return new List<Type> { typeof(HL7Message) }; }
        }

        public string AsString
        {
            get { return editor.Text; }
        }

        /// <summary>Pairs two viewers both ways; pathChanged gets the paths selected in each.</summary>
        public static void PairViewers(HL7MessageViewer first, HL7MessageViewer second, Action<string, string> pathChanged)
        {
            first.pairedViewer = second;
            second.pairedViewer = first;
            first.pathChanged = pathChanged;
            second.pathChanged = (a, b) => pathChanged?.Invoke(b, a);
        }

        /// <summary>Selects the text of the node at the path.</summary>
        public void SetSelectedPath(HL7Path path)
        {
            var message = Message as HL7Message;
            if (message == null) return;
            var node = message.GetSubComponentFromPath(path, false);
            if (node == null) return;
            currentNode = node;
            editor.ActiveView.Selection.SelectRange(MessageOffsetToViewerOffset(node.Offset), node.Value == null ? 0 : node.Value.Length);
        }

        /// <summary>The number of characters the viewer shows before the message offset (none: the text is shown as is).</summary>
        public int GetTagOffset(int offset)
        {
            return 0;
        }

        /// <summary>The collapsed region shown in place of the node; none, as the viewer collapses nothing.</summary>
        public CollapsedRegionTag GetTagNode(HL7Subcomponent node)
        {
            return null;
        }

        /// <summary>The popup the info tagger shows node descriptions in.</summary>
        public System.Windows.Controls.Primitives.Popup GetToolTip(System.Windows.Controls.Primitives.Popup existing)
        {
            return existing ?? new System.Windows.Controls.Primitives.Popup { PlacementTarget = editor, Child = new Border { Background = System.Windows.SystemColors.InfoBrush, Child = new TextBlock() } };
        }

        public int ViewerOffsetToMessageOffset(int offset)
        {
            return offset;
        }

        public int MessageOffsetToViewerOffset(int offset)
        {
            return offset;
        }

        public FrameworkElement Create()
        {
            return new HL7MessageViewer();
        }

        public bool IsViewerForString(string message)
        {
            try
            {
                new HL7Message(message);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Dispose()
        {
            IsDisposed = true;
            pairedViewer = null;
        }

        private void OnMessageChanged()
        {
            ParseException = null;
            var message = Message;
            if (message is string)
            {
                try
                {
                    message = new HL7Message((string)message);
                    SetValue(MessageProperty, message);
                    return;
                }
                catch (Exception ex)
                {
                    ParseException = ex;
                }
            }
            editor.Text = message == null ? string.Empty : message.ToString().Replace("\r", "\r\n");
            MessageChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
