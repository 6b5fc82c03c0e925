/*
 * Attaches editing, indexing and filtering state to one DataColumn, stored in the column's
 * ExtendedProperties under key "0" (see GetExtender). A rename begins with StartColumnRename,
 * edits ColumnName through a two-way bound TextBox, and ends through EndColumnRename on Enter,
 * Escape or lost focus. Setting Filter on any column rebuilds the table's DefaultView.RowFilter
 * from the filters of all columns in that table. IndexKey groups columns that share one unique
 * index, and IndexString describes that group. Methods that walk sibling columns cast their "0"
 * entry directly, so every column in the table needs an extender before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Data.SqlClient;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Controls;
using System.Runtime.Serialization;
using Microsoft.Win32;
using System.Xaml;
using System.Windows.Threading;
using System.Windows.Data;
using System.Windows.Documents;

namespace Alrora.Core
{
    [DataContract]
	public class DataColumnExtender : NotifyBase
    {

		private readonly System.Data.DataColumn m_Column;
		private Guid? m_IndexKey;
		private bool m_IsMultiKeyIndex = false;
		private bool m_ContainsDuplicates;
		private bool m_IsRenamingColumn;
        private string m_ColumnName;
		/// <summary>
		/// Name saved when a rename starts; restored on cancel, blank input or a duplicate name.
		/// </summary>
		private string m_TempColName;
		private RelayCommand m_RenameColumnCommand;
		private TextBox m_RenameTextbox;
		private double m_ColumnWidth;
		private string m_Filter;
		private int m_ColumnIndex;

		public DataColumnExtender(System.Data.DataColumn column)
        {
            m_Column = column;
        }
		
		public DataColumn Column { get { return m_Column; } }

        [DataMember]
        public Guid ColumnKey { get; set; }
		
		[DataMember]
		public Guid? IndexKey
		{
			get { return m_IndexKey; }
			set
			{
				if(m_IndexKey != value)
				{
					m_IndexKey = value;
					
					RaisePropertyChanged("IndexKey");
					// IsKeyColumn and IndexString are derived from IndexKey, so they are announced
					// whenever it changes.
					RaisePropertyChanged("IsKeyColumn", true, false);
					RaisePropertyChanged("IndexString", true, false);
				}
			}
		}

		public bool IsKeyColumn { get { return IndexKey.HasValue; } }

		public bool IsMultiKeyIndex
		{ 
			get { return m_IsMultiKeyIndex; }
			set
			{
				if(m_IsMultiKeyIndex != value)
				{
					m_IsMultiKeyIndex = value;
					RaisePropertyChanged(false, "IsMultiKeyIndex");
				}
			}
		}

		public bool ContainsDuplicates
		{
			get { return m_ContainsDuplicates; }
			set
			{
				if(m_ContainsDuplicates != value)
				{
					m_ContainsDuplicates = value;
					RaisePropertyChanged(false, "ContainsDuplicates");
				}
			}
		}
		
		public string IndexString
		{
			get
			{
				if(IsMultiKeyIndex)
				{
					// Lists every column in the table whose IndexKey matches this one, this column
					// included, passing ", " to Stringify as the separator.
					return string.Format("{0} is part of a multi-column index: {1}",
						ColumnName,
						Column.Table.Columns.Cast<System.Data.DataColumn>()
							.Select(c => c.GetExtender()).Where(c => c.IndexKey == IndexKey)
							.Select(c => c.ColumnName).Stringify(", "));
				}

				return string.Format("{0} has a unique index. All values in this column should be unique.", ColumnName);
				
			}
		}

        public bool IsRenamingColumn
        {
			get { return m_IsRenamingColumn; }
			set
			{
				if(m_IsRenamingColumn != value)
				{
					m_IsRenamingColumn = value;
					RaisePropertyChanged("IsRenamingColumn");
				}
			}
		}

		[DataMember]
		public string ColumnName
		{ 
			get { return m_ColumnName; }
			set
			{
				if(m_ColumnName != value)
				{
					m_ColumnName = value;
					RaisePropertyChanged("ColumnName");
				}
			}
		}

		public bool IsReadOnly { get; set; }

		public void StartColumnRename()
		{
			m_TempColName = ColumnName;
			IsRenamingColumn = true;
		}

		/// <summary>
		/// Works on the extender's ColumnName only; the underlying DataColumn.ColumnName is not
		/// changed here.
		/// </summary>
		public void EndColumnRename(bool cancelEdit = false)
		{
			// Cancel, blank input, or a name equal to the saved name all restore
			// the saved name and leave rename mode.
			if(cancelEdit || string.IsNullOrWhiteSpace(ColumnName) || ColumnName == m_TempColName)
			{
				IsRenamingColumn = false;
				ColumnName = m_TempColName;
			}
			else
			{
				//Look for duplicate column names
				foreach(System.Data.DataColumn dc in m_Column.Table.Columns)
				{
					var extender = (DataColumnExtender)dc.ExtendedProperties["0"];
					if(extender == this) continue;

					if(string.Compare(extender.ColumnName, ColumnName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						MessageDialog.Show(string.Format("Column name '{0}' is already in use.", ColumnName), "Duplicate Name", false, MessageDialogStyle.Ok, true);
						ColumnName = m_TempColName;
						return;
					}
				}

				IsRenamingColumn = false;
			}
		}

		public ICommand RenameColumnCommand
        {
            get
            {
				// Created once on first access; it can run only while IsReadOnly is false.
				return m_RenameColumnCommand ?? (m_RenameColumnCommand = new RelayCommand(p =>
                {
					StartColumnRename();

					RenameTextbox.SelectAll();
					// Focus is queued at Background priority, behind pending layout and render
					// work, rather than set immediately.
					RenameTextbox.Dispatcher.BeginInvoke(DispatcherPriority.Background,
						(Action)(() =>
						{
							RenameTextbox.Focus();
							Keyboard.Focus(RenameTextbox);
						}));

				}, p => !IsReadOnly));
			}
        }

		public TextBox RenameTextbox
		{
			get
			{
				if(m_RenameTextbox == null)
				{
					// Built once and bound to ColumnName with PropertyChanged updates, so
					// ColumnName holds the edited text on every keystroke during a rename. This is
					// why EndColumnRename compares ColumnName to the saved name.
					m_RenameTextbox = new TextBox { Margin = new Thickness(2), DataContext = this };
					m_RenameTextbox.SetBinding(TextBox.TextProperty, new Binding("ColumnName") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
					m_RenameTextbox.KeyDown += ColNameKeyDown;
					m_RenameTextbox.LostFocus += ColNameLostFocus;
				}
				return m_RenameTextbox;
			}
		}

		void ColNameKeyDown(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.Return)
				EndColumnRename();
			else if(e.Key == Key.Escape)
				EndColumnRename(true);
		}

		void ColNameLostFocus(object sender, EventArgs e)
		{
			// Guard keeps focus loss after Enter or Escape from running the rename logic a second
			// time.
			if(IsRenamingColumn)
				EndColumnRename();
		}
		
		public double ColumnWidth
		{
			get { return m_ColumnWidth; }
			set
			{
				// Changes of 0.1 or less are ignored; from 100, a value of 100.05 is dropped and
				// 100.2 is stored.
				if(Math.Abs(m_ColumnWidth - value) > .1)
				{
					m_ColumnWidth = value;
					RaisePropertyChanged(false, "ColumnWidth");
				}
			}
		}

		public string Filter
		{
			get { return m_Filter; }
			set
			{
				if(m_Filter != value)
				{
					m_Filter = value;
					RaisePropertyChanged(false, "Filter");
					ApplyFilter();
				}
			}
		}

		/// <summary>
		/// Rebuilds one filter for the whole table each time, ANDing a contains-match for every
		/// column with a non-blank filter. For example, "ab" on Name and "5%" on Code give [Name]
		/// LIKE '%ab%' AND [Code] LIKE '%5[%]%'. Any exception is swallowed, so a failed build
		/// leaves the previous RowFilter in place.
		/// </summary>
		void ApplyFilter()
		{
			try
			{
				string f = string.Empty;

				foreach(DataColumn col in m_Column.Table.Columns)
				{
					DataColumnExtender ext = (DataColumnExtender)col.ExtendedProperties["0"];

					if(string.IsNullOrWhiteSpace(ext.Filter))
						continue;

					if(f.Length > 0)
						f += " AND ";

					// The DataColumn's real name is used, with backslash and ']' escaped so it
					// stays inside the brackets.
					f += string.Format("[{0}] LIKE '%{1}%'", col.ColumnName.Replace("\\", "\\\\").Replace("]", "\\]"), EscapeLikeValue(ext.Filter));
				}

				// When no column has a filter, f stays empty and the view's filter is reset.
				m_Column.Table.DefaultView.RowFilter = f;
			}
			catch
			{ }
		}

		/// <summary>
		/// Wraps the LIKE wildcards * and %, and the brackets, in [] so they match literally, and
		/// doubles single quotes to stay inside the quoted literal: "it's 5%" becomes "it''s 5[%]".
		/// </summary>
		static string EscapeLikeValue(string value)
		{
			var sb = new StringBuilder();
			foreach(char ch in value)
			{
				if(ch == '*' || ch == '%' || ch == '[' || ch == ']')
					sb.Append('[').Append(ch).Append(']');
				else if(ch == '\'')
					sb.Append("''");
				else
					sb.Append(ch);
			}
			return sb.ToString();
		}

		[DataMember]
		public int ColumnIndex
		{
			get { return m_ColumnIndex; }
			set
			{
				if(m_ColumnIndex != value)
				{
					m_ColumnIndex = value;
					RaisePropertyChanged("ColumnIndex");
				}
			}
		}
	}

	/// <summary>
	/// A single unique index may be a combination of multiple columns
	/// </summary>
	public class ColumnIndexDescriptor
	{
		public string Name { get; set; }
		public Guid IndexKey { get; set; }
		
		List<DataColumnExtender> m_Columns;
		/// <summary>
		/// Both lists are created on first access, so they are never null.
		/// </summary>
		public List<DataColumnExtender> Columns { get { return m_Columns ?? (m_Columns = new List<DataColumnExtender>()); } }

		ObservableCollection<DataColumnExtender> m_OutputColumns;
		public ObservableCollection<DataColumnExtender> OutputColumns { get { return m_OutputColumns ?? (m_OutputColumns = new ObservableCollection<DataColumnExtender>()); } }
	}
}
