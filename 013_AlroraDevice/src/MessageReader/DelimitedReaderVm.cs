/*
 * Edits the ordered field list of a delimited message reader configuration for a WPF view. The
 * fields are shown through a default collection view sorted by Sequence, and lazily built commands
 * move, copy, paste and insert them. The commands and the CollectionChanged handler all work
 * through each field's Sequence. After any change to the list, the handler renumbers the fields
 * 0..n-1 in their current order, and the move commands rely on those contiguous numbers.
 */
namespace Alrora.Device.MessageReader
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using Alrora.Core;

    public class DelimitedReaderVm :
        NotifyBase
    {
        /// <summary>
        /// Name given to rows made by InsertRow; the Add handler sees it and leaves such a row at
        /// its inserted Sequence instead of moving it to the end.
        /// </summary>
        private const string ColumnColumnName = "(New)";
        private readonly MessageReaderConfiguration _Config;
        private DelimitedField _SelectedField;
        private ICollectionView _FieldsView;
        private RelayCommand _MoveUpCommand;
        private RelayCommand _MoveDownCommand;
        private RelayCommand _CopyCommand;
        private RelayCommand _PasteCommand;
        private RelayCommand _InsertRowCommand;

        public DelimitedReaderVm(MessageReaderConfiguration baseConfig)
        {
            this._Config = baseConfig;

            // Subscribed once per instance, so any add, remove or other change to the field list
            // ends with a renumbering.
            this._Config.DelimitedConfiguration.Fields.CollectionChanged += this.FieldsList_CollectionChanged;
        }

        public MessageReaderConfiguration Config
        {
            get { return this._Config; }
        }

        public DelimitedField SelectedField
        {
            get
            {
                return this._SelectedField;
            }
            set
            {
                if (this._SelectedField != value)
                {
                    this._SelectedField = value;
                    this.RaisePropertyChanged("SelectedField");
                }
            }
        }

        public ICollectionView FieldsView
        {
            get
            {
                if (this._FieldsView == null)
                {
                    // The default view is shared by every binding to the same collection, so this
                    // sort applies to them too; adding it only on first access avoids duplicate
                    // SortDescriptions.
                    this._FieldsView = CollectionViewSource.GetDefaultView(this.Config.DelimitedConfiguration.Fields);
                    this._FieldsView.SortDescriptions.Add(new SortDescription("Sequence", ListSortDirection.Ascending));
                }

                return this._FieldsView;
            }
        }

        public ICommand MoveUpCommand
        {
            get
            {
                if (this._MoveUpCommand == null)
                {
                    // With contiguous numbering, Sequence 0 is the top row and has nothing above
                    // it.
                    this._MoveUpCommand = new RelayCommand(new Action<object>(this.MoveUp_Execute), CanExecute => Convert.ToBoolean(this.SelectedField != null && this.SelectedField.Sequence > 0));
                }

                return this._MoveUpCommand;
            }
        }

        public ICommand MoveDownCommand
        {
            get
            {
                if (this._MoveDownCommand == null)
                {
                    // Enabled only while the selection is below the highest Sequence, that is, not
                    // already the last row.
                    this._MoveDownCommand = new RelayCommand(new Action<object>(this.MoveDown_Execute), CanExecute => Convert.ToBoolean(this.SelectedField != null && this.SelectedField.Sequence < this.Config.DelimitedConfiguration.Fields.OrderBy(e => e.Sequence).Last().Sequence));
                }

                return this._MoveDownCommand;
            }
        }

        public ICommand CopyCommand
        {
            get
            {
                if (this._CopyCommand == null)
                {
                    this._CopyCommand = new RelayCommand(new Action<object>(this.Copy_Execute), CanExecute => this.Config.DelimitedConfiguration.Fields.Any());
                }

                return this._CopyCommand;
            }
        }

        public ICommand PasteCommand
        {
            get
            {
                if (this._PasteCommand == null)
                {
                    this._PasteCommand = new RelayCommand(new Action<object>(this.Paste_Execute), CanExecute => Clipboard.ContainsText());
                }

                return this._PasteCommand;
            }
        }

        public ICommand InsertRowCommand
        {
            get
            {
                if (this._InsertRowCommand == null)
                {
                    this._InsertRowCommand = new RelayCommand(new Action<object>(this.InsertRow_Execute), CanExecute => Convert.ToBoolean(this.SelectedField != null));
                }

                return this._InsertRowCommand;
            }
        }

        private void MoveUp_Execute(object obj)
        {
            // Finds the field one above and swaps numbers with it: a selection at 3 with a
            // neighbour at 2 ends with the selection at 2 and the neighbour at 3.
            var tempValueDown = (from DelimitedField field in this.Config.DelimitedConfiguration.Fields
                                 where field.Sequence == this.SelectedField.Sequence - 1
                                 select field).FirstOrDefault();

            if (tempValueDown != null)
                tempValueDown.Sequence += 1;

            this.SelectedField.Sequence -= 1;

            // Changing Sequence does not re-sort the view by itself, so Refresh is needed for the
            // new order to show.
            this.FieldsView.Refresh();
        }

        private void MoveDown_Execute(object obj)
        {
            // Mirrors MoveUp: the field at Sequence + 1 moves up one while the selection moves
            // down one.
            var tempValueUp = (from DelimitedField field in this.Config.DelimitedConfiguration.Fields
                               where field.Sequence == this.SelectedField.Sequence + 1
                               select field).FirstOrDefault();

            if (tempValueUp != null)
                tempValueUp.Sequence -= 1;

            this.SelectedField.Sequence += 1;

            this.FieldsView.Refresh();
        }

        /// <summary>
        /// Renumbers all fields 0, 1, 2... in their current Sequence order and closes gaps; for
        /// example, 0, 2, 7 becomes 0, 1, 2.
        /// </summary>
        private void ResequenceFields()
        {
            int i = 0;

            foreach (DelimitedField field in this.Config.DelimitedConfiguration.Fields.OrderBy(e => e.Sequence))
            {
                field.Sequence = i;
                i++;
            }
        }

        private void Copy_Execute(object obj)
        {
            var fieldNames = new StringBuilder();

            // Builds a comma-separated list of names in Sequence order, the same format that
            // Paste_Execute splits.
            foreach (DelimitedField field in this.Config.DelimitedConfiguration.Fields.OrderBy(e => e.Sequence))
            {
                fieldNames.Append(field.FieldName + ", ");
            }

            // Drops the trailing separator, so fields A and B give "A, B"; with no fields nothing
            // is trimmed and an empty string is copied.
            if (fieldNames.Length > 2)
                fieldNames.Length -= 2;

            Clipboard.SetText(fieldNames.ToString());
        }

        private void Paste_Execute(object obj)
        {
            // Numbering starts one past the highest existing Sequence, or at 0 for an empty list;
            // a highest of 4 gives 5, 6, ... for the pasted names.
            var tempVal = this.Config.DelimitedConfiguration.Fields.OrderBy(e => e.Sequence).LastOrDefault();
            int i;

            if (tempVal != null)
                i = tempVal.Sequence + 1;
            else
                i = 0;

            // RemoveEmptyEntries drops empty pieces such as those from ",,", but a piece of only
            // spaces survives and becomes an empty name after Trim.
            var tempFields = Clipboard.GetText().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string tempField in tempFields)
            {
                // Each Add raises CollectionChanged, so the whole list is renumbered after every
                // pasted field.
                this.Config.DelimitedConfiguration.Fields.Add(new DelimitedField()
                {
                    FieldName = tempField.Trim(),
                    Sequence = i++,
                });
            }
        }

        private void InsertRow_Execute(object obj)
        {
            // Opens a slot at the selection: with 0, 1, 2 and the selection at 1, fields 1 and 2
            // become 2 and 3, and the new row takes 1.
            int i = this.SelectedField.Sequence;

            (from DelimitedField field in this.Config.DelimitedConfiguration.Fields
             where field.Sequence >= i
             select field).ForEach(e => e.Sequence += 1);

            // The placeholder name makes the Add handler keep Sequence i instead of sending the
            // row to the end.
            this.SelectedField = this.Config.DelimitedConfiguration.Fields.AddWithReturn(new DelimitedField { FieldName = ColumnColumnName, Sequence = i });

            this.FieldsView.Refresh();
        }

        #region Event Methods

        private void FieldsList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first new item is examined; the do/while(false) lets break leave the
                // block once the Sequence is set.
                var newField = e.NewItems[0] as DelimitedField;

                do
                {
                    if (newField != null && newField.FieldName != ColumnColumnName)
                    {
                        // The new item is already in the list, so the highest may be the item
                        // itself; either way it ends up after every other field.
                        var tempVal = this.Config.DelimitedConfiguration.Fields.OrderBy(seq => seq.Sequence).Last();

                        if (tempVal != null)
                        {
                            newField.Sequence = tempVal.Sequence + 1;
                            break;
                        }
                    }
                }
                while (false);
            }

            // Runs for every action, removals included, so the numbers stay contiguous from 0.
            this.ResequenceFields();
        }
        #endregion //EventMethods
    }
}
