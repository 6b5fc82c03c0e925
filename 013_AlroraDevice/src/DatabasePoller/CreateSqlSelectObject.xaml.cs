/*
 * Runs a three-page wizard that writes a polling query and an update statement for one table or
 * view. LoadSchema fills schemaItems from the proxy host, and the user checks one item. Next then
 * calls LoadColumns, which fills both column lists for that item. The user checks the columns to
 * return and one query field, and BuildSql formats QuerySql and UpdateSql. Each page keeps to one
 * checked item through handlers that share the isUpdatingSelection flag, and SelectedView drives
 * which page shows, the header text and whether Next is enabled.
 */
namespace Alrora.Device.DatabasePoller
{
    using ActiproSoftware.Windows;
    using ActiproSoftware.Windows.Controls;
    using Alrora.Core;
    using Alrora.Share;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
 
    /// <summary>
    /// Interaction logic for CreateSqlSelectObject.xaml
    /// </summary>
    public partial class CreateSqlSelectObject : WindowBase
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; only the overload that takes a
        /// view model loads the schema.
        /// </summary>
        private readonly DatabasePollingDeviceViewModel viewModel;
        /// <summary>
        /// Tables and views share this one list and are split only by the filters on TablesView and
        /// ViewsView, so the user can check at most one item across both pages.
        /// </summary>
        private readonly Tracker<ContextItem> schemaItems = new Tracker<ContextItem>();
        /// <summary>
        /// Columns offered for the SELECT list. Any number of them may be checked.
        /// </summary>
        private readonly List<ColumnItem> columns = new List<ColumnItem>();
        /// <summary>
        /// The same fetched columns, offered for the query field, where only one may be checked.
        /// </summary>
        private readonly Tracker<ColumnItem> discriminatorColumns = new Tracker<ColumnItem>();
        /// <summary>
        /// Shared by both selection handlers. While one handler is unchecking other items, any
        /// nested change event that it raises returns early.
        /// </summary>
        private bool isUpdatingSelection;

        public CreateSqlSelectObject()
        {
            this.InitializeComponent();
            // Bindings in the XAML resolve against the window itself, such as the views, the
            // commands and Header.
            this.DataContext = this;
        }

        public CreateSqlSelectObject(DatabasePollingDeviceViewModel vm)
            : this()
        {
            this.viewModel = vm;
            // LoadSchema is async void, so it returns at its first await, and the schema arrives
            // after the handlers below are attached.
            this.LoadSchema();
            this.schemaItems.MemberPropertyChanged += this.OnSchemaItemPropertyChanged;
            this.discriminatorColumns.MemberPropertyChanged += this.OnDiscriminatorColumnPropertyChanged;
        }

        /// <summary>
        /// Keeps a single checked item. When any item's IsChecked changes, every other checked item
        /// is unchecked. For example, checking B while A is checked leaves only B checked.
        /// </summary>
        private void OnSchemaItemPropertyChanged(object e, PropertyChangedEventArgs i)
        {
            if (i.PropertyName != nameof(ColumnItem.IsChecked))
            {
                return;
            }
            try
            {
                if (this.isUpdatingSelection)
                {
                    return;
                }
                this.isUpdatingSelection = true;
                foreach (var it in this.schemaItems.Where((ee) => ee.IsChecked && ee != e))
                {
                    it.IsChecked = false;
                }
                this.isUpdatingSelection = false;
            }
            catch
            {
                this.isUpdatingSelection = false;
            }
        }

        /// <summary>
        /// Does the same single-choice work as OnSchemaItemPropertyChanged, but for the query-field
        /// column list.
        /// </summary>
        private void OnDiscriminatorColumnPropertyChanged(object e, PropertyChangedEventArgs i)
        {
            if (i.PropertyName != nameof(ContextItem.IsChecked))
            {
                return;
            }
            try
            {
                if (this.isUpdatingSelection)
                {
                    return;
                }
                this.isUpdatingSelection = true;
                foreach (var it in this.discriminatorColumns.Where((ee) => ee.IsChecked && ee != e))
                {
                    it.IsChecked = false;
                }
                this.isUpdatingSelection = false;
            }
            catch (Exception)
            {
                this.isUpdatingSelection = false;
            }
        }

        private async void LoadSchema()
        {
            try
            {
                var proxy = ServiceProvider.GetInstance<IProxyHost>();
                // Clearing first means a reload replaces the schema list rather than adding to it.
                this.schemaItems.Clear();
                this.schemaItems.AddRange(
                    await proxy.GetDatabaseSchemaAsync(this.viewModel.DeviceUiParams, this.viewModel.Config.Provider, this.viewModel.Config.ConnectionString));
                // The views are refreshed after the list is filled so that they sort and filter
                // the new items.
                this.DispatchBackground(this.RefreshSchemaViews);
            }
            catch (Exception e)
            {
                this.DisplayErrorDialog(e);
            }
        }

        /// <summary>
        /// Created lazily on first read. Later reads return the same view, so Refresh acts on the
        /// instance the UI is bound to.
        /// </summary>
        private ICollectionView tablesView;

        public ICollectionView TablesView
        {
            get
            {
                if (this.tablesView == null)
                {
                    this.tablesView = new ListCollectionView(this.schemaItems);

                    this.tablesView.SortDescriptions.Add(new SortDescription(
                        nameof(ContextItem.NameWithNamespace), ListSortDirection.Ascending));

                    // Tables and views are told apart only by ItemType, and items of any other
                    // type appear in neither view.
                    this.tablesView.Filter = (e) => ((ContextItem)e).ItemType == SchemaItemType.Table;
                }

                return this.tablesView;
            }
        }

        private ICollectionView viewsView;

        public ICollectionView ViewsView
        {
            get
            {
                if (this.viewsView == null)
                {
                    this.viewsView = new ListCollectionView(this.schemaItems);

                    this.viewsView.SortDescriptions.Add(new SortDescription(
                        nameof(ContextItem.NameWithNamespace), ListSortDirection.Ascending));

                    this.viewsView.Filter = (e) => ((ContextItem)e).ItemType == SchemaItemType.View;
                }

                return this.viewsView;
            }
        }

        /// <summary>
        /// Works from the first checked schema item and does nothing if none is checked. Next
        /// starts this without awaiting it, so the columns page may show empty until the fetch
        /// finishes.
        /// </summary>
        private async void LoadColumns()
        {
            try
            {
                var e = this.schemaItems.FirstOrDefault((i) => i.IsChecked);
                if (e == null)
                {
                    return;
                }

                var proxy = ServiceProvider.GetInstance<IProxyHost>();
                var list = await proxy.GetTableColumnsAsync(
                    this.viewModel.DeviceUiParams, this.viewModel.Config.Provider, this.viewModel.Config.ConnectionString, e.Namespace, e.Name);
                this.columns.Clear();
                this.columns.AddRange(list);
                this.discriminatorColumns.Clear();
                // Both lists are filled from the same fetched result, so the two pages offer the
                // same columns.
                this.discriminatorColumns.AddRange(list.ToList());
                // Only ColumnsView is refreshed here; the query-field view is not refreshed at
                // this point.
                this.DispatchBackground(this.RefreshColumnsView);
            }
            catch (Exception e)
            {
                this.DisplayErrorDialog(e);
            }
        }

        private ICollectionView columnsView;

        public ICollectionView ColumnsView
        {
            get
            {
                if (this.columnsView == null)
                {
                    this.columnsView = new ListCollectionView(this.columns);

                    this.columnsView.SortDescriptions.Add(new SortDescription(
                        nameof(ColumnItem.Position), ListSortDirection.Ascending));
                }

                return this.columnsView;
            }
        }

        private ICollectionView discriminatorColumnsView;

        public ICollectionView ColumnsForDiscriminatorView
        {
            get
            {
                if (this.discriminatorColumnsView == null)
                {
                    this.discriminatorColumnsView = new ListCollectionView(this.discriminatorColumns);

                    this.discriminatorColumnsView.SortDescriptions.Add(new SortDescription(
                        nameof(ColumnItem.Position), ListSortDirection.Ascending));
                }

                return this.discriminatorColumnsView;
            }
        }

        private RelayCommand selectColumnsCommand;

        public ICommand SelectColumnsCommand
        {
            get
            {
                // The command can always run; its parameter decides whether the columns are
                // checked or unchecked.
                return this.selectColumnsCommand ?? (this.selectColumnsCommand = new RelayCommand(this.SelectColumns, (e) => true));
            }
        }

        private void SelectColumns(object e)
        {
            try
            {
                // "All" checks every column, and any other parameter unchecks them all. A null
                // parameter throws on ToString, and the error is shown in a dialog.
                if (e.ToString() == "All")
                {
                    this.columns.ForEach((i) => i.IsChecked = true);
                }
                else
                {
                    this.columns.ForEach((i) => i.IsChecked = false);
                }
            }
            catch (Exception f)
            {
                this.DisplayErrorDialog(f);
            }
        }

        private CreateSqlViews selectedView;

        public CreateSqlViews SelectedView
        {
            get
            {
                return this.selectedView;
            }

            set
            {
                if (this.selectedView != value)
                {
                    this.selectedView = value;
                    this.RaisePropertyChanged(nameof(SelectedView));
                    // Header is derived from SelectedView, so it must be announced whenever the
                    // page changes.
                    this.RaisePropertyChanged(nameof(Header));
                }
            }
        }

        public string Header
        {
            get
            {
                switch (this.SelectedView)
                {
                    case CreateSqlViews.SelectTableView:
                        return "Select a single table or view which contains the information you wish to load. If you are using multiple tables, you will need to manually craft the SQL query instead of using this wizard.";

                    case CreateSqlViews.SelectColumns:
                        return "Select the columns to be returned from the database.";

                    case CreateSqlViews.SelectDiscriminator:
                        return "Select a query field. The query field is used to identify the current record within your table. It is often the primary key or a date/time field which allows Alrora to manage which record(s) to query and update.";
                }

                // Any page value not listed above gets no header text.
                return string.Empty;
            }
        }

        private RelayCommand nextCommand;

        public ICommand NextCommand
        {
            get
            {
                return this.nextCommand ?? (this.nextCommand = new RelayCommand(this.Next, this.CanGoNext));
            }
        }

        /// <summary>
        /// Next is enabled only when the current page has at least one checked item, and for an
        /// unknown page it stays disabled.
        /// </summary>
        private bool CanGoNext(object e)
        {
            switch (this.SelectedView)
            {
                case CreateSqlViews.SelectTableView:
                    return this.schemaItems.Any((i) => i.IsChecked);

                case CreateSqlViews.SelectColumns:
                    return this.columns.Any((i) => i.IsChecked);

                case CreateSqlViews.SelectDiscriminator:
                    return this.discriminatorColumns.Any((i) => i.IsChecked);
            }

            return false;
        }

        private void Next(object e)
        {
            switch (this.SelectedView)
            {
                case CreateSqlViews.SelectTableView:
                    // Moves forward by one enum value, so the pages must be declared in wizard
                    // order.
                    this.SelectedView++;
                    this.LoadColumns();
                    break;

                case CreateSqlViews.SelectColumns:
                    this.SelectedView++;
                    break;

                case CreateSqlViews.SelectDiscriminator:
                    // BuildSql runs before DialogResult is set, so QuerySql and UpdateSql are
                    // filled in before the dialog reports success.
                    this.BuildSql();
                    this.DialogResult = true;
                    break;
            }
        }

        private RelayCommand prevCommand;

        public ICommand PrevCommand
        {
            get
            {
                return this.prevCommand ?? (this.prevCommand = new RelayCommand(this.Previous, this.CanGoPrevious));
            }
        }

        private bool CanGoPrevious(object e)
        {
            // Always enabled; Previous does nothing on the first page.
            return true;
        }

        private void Previous(object e)
        {
            switch (this.SelectedView)
            {
                case CreateSqlViews.SelectColumns:
                    this.SelectedView--;
                    break;

                case CreateSqlViews.SelectDiscriminator:
                    this.SelectedView--;
                    break;
            }
        }

        private void RefreshSchemaViews()
        {
            this.TablesView.Refresh();
            this.ViewsView.Refresh();
        }

        private void RefreshColumnsView()
        {
            this.ColumnsView.Refresh();
        }

        /// <summary>
        /// Needs one checked table or view and one checked query field. If either is missing, it
        /// returns early and QuerySql and UpdateSql keep their earlier values.
        /// </summary>
        private void BuildSql()
        {
            try
            {
                var t = this.schemaItems.FirstOrDefault((e) => e.IsChecked);
                if (t == null)
                {
                    return;
                }
                // Columns are sorted by Position before filtering, so the SELECT list follows
                // table order. Each name is wrapped in square brackets.
                var checkedColumns = this.columns.OrderBy((e) => e.Position).Where((e) => e.IsChecked).Select((e) => string.Format("[{0}]", e.Name)).Stringify(", ");
                var discriminatorColumn = this.discriminatorColumns.FirstOrDefault((e) => e.IsChecked);
                if (discriminatorColumn == null)
                {
                    return;
                }

                // For table dbo.Orders and query field Id, this builds "SELECT TOP 1 ... FROM
                // dbo.Orders WHERE Id > @Id ORDER BY Id ASC;". It reads the single next record
                // after the last value seen. The query field name itself is not bracketed.
                this.QuerySql = string.Format(
                    "SELECT TOP 1 {0}\nFROM {1}\nWHERE {2} > {3}\nORDER BY {2} ASC;",
                    checkedColumns,
                    t.NameWithNamespace,
                    discriminatorColumn.Name,
                    string.Format("@{0}", discriminatorColumn.Name)
                    );

                // Batch post-processing updates the range between @first and @last, for example
                // "WHERE Id>=@first AND Id<=@last". Otherwise only the one record is updated, by
                // "WHERE Id=@Id".
                if (this.viewModel.Config.PostProcessFrequency == PostProcessFrequency.AfterBatch)
                {
                    // The SET clause is placeholder text that the user must replace before the
                    // statement is usable.
                    this.UpdateSql = string.Format(
                        "UPDATE {0}\nSET [Replace_With_Fields_To_Update, ex: Status='P']\nWHERE {1}>={2} AND {1}<={3}",
                        t.NameWithNamespace,
                        discriminatorColumn.Name,
                        "@first",
                        "@last");
                }
                else
                {
                    this.UpdateSql = string.Format(
                        "UPDATE {0}\nSET [Replace_With_Fields_To_Update, ex: Status='P']\nWHERE {1}={2}",
                        t.NameWithNamespace,
                        discriminatorColumn.Name,
                        string.Format("@{0}", discriminatorColumn.Name));
                }
            }
            catch (Exception e)
            {
                this.DisplayErrorDialog(e);
            }
        }

        private string querySql;

        /// <summary>
        /// Set only by BuildSql. Like UpdateSql, its setter raises no change notification, unlike
        /// SelectedView.
        /// </summary>
        public string QuerySql
        {
            get
            {
                return this.querySql;
            }

            private set
            {
                this.querySql = value;
            }
        }

        private string updateSql;

        public string UpdateSql
        {
            get
            {
                return this.updateSql;
            }

            private set
            {
                this.updateSql = value;
            }
        }
    }
}
