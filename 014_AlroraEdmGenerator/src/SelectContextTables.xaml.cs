/*
 * Builds a checklist dialog of a store schema's tables, views and stored procedures from an EDMX
 * string and lets the user pick which ones to keep. The EDMX constructor parses the storage model
 * into a StoreItemCollection and collects every XML comment in the text as a warning. It then
 * fills the three lists, with checked states taken from an exclusion filter list, and attaches
 * each warning to the item it names. The lists are exposed as properties for binding. The dialog
 * closes with DialogResult true only through CommitCommand, which stays disabled until at least
 * one item in any list is checked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity.Design;
using System.Data.Metadata.Edm;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using Alrora.Core;

namespace Alrora.EdmGenerator
{
  public partial class SelectContextTables : WindowBase
  {
    /// <summary>
    /// Backing fields for lazily created collections; the getters create them on first use, so
    /// ParseItems and ParseWarnings can add to them without any setup.
    /// </summary>
    private ObservableCollection<ContextItem> m_Tables;
    private ObservableCollection<ContextItem> m_Views;
    private ObservableCollection<ContextItem> m_StoredProcedures;
    private ICollectionView m_StoredProceduresView;
    private string m_OrphanedWarnings;
    private RelayCommand m_CommitCommand;
    /// <summary>
    /// Defaults shown until a caller sets the properties, so the errors panel starts hidden.
    /// </summary>
    private string m_GenerationErrors = "<None>";
    private Visibility m_GenerationErrorsVisibility = Visibility.Collapsed;

    public SelectContextTables()
    {
      InitializeComponent();
    }

    /// <summary>
    /// DataContext must be this for the bindings to work. ParseItems must run before ParseWarnings,
    /// because warnings are matched by name against the filled lists.
    /// </summary>
    public SelectContextTables(string edmx, List<ContextItem> filters) : this()
    {
      DataContext = this;
      List<string> warnings;
      string nameSpace;
      var items = ParseEdmx(edmx, out nameSpace, out warnings);
      ParseItems(items, filters, nameSpace);
      ParseWarnings(warnings);
    }

    private StoreItemCollection ParseEdmx(string edmxString, out string nameSpace, out List<string> warnings)
    {
      var document = XDocument.Parse(edmxString);
      var ssdl = EdmGenerator.GetSsdlFromEdmx(document);
      // The value of the SSDL element's first attribute is taken as the schema namespace;
      // ParseItems keeps only functions declared in it.
      nameSpace = ssdl.FirstAttribute.Value;
      var readers = new XmlReader[] { ssdl.CreateReader() };
      IList<EdmSchemaError> errors;
      // Schema errors come back as an out list rather than being thrown; they are checked after
      // the comment scan and turned into one exception listing every message.
      var items = MetadataItemCollectionFactory.CreateStoreItemCollection(readers, out errors);

      var index = 0;
      warnings = new List<string>();
      // Collects the body of every comment in the raw EDMX text as a warning. For "a<!--x-->b",
      // IndexOf finds 1 and the end search finds 6; index then moves past the marker to 5 and "x"
      // is added. The next search starts from 5, returns -1 and ends the loop.
      while (index >= 0)
      {
        index = edmxString.IndexOf("<!--", index, StringComparison.Ordinal);
        if (index >= 0)
        {
          var end = edmxString.IndexOf("-->", index, StringComparison.Ordinal);
          index += 4;
          warnings.Add(edmxString.Substring(index, end - index));
        }
      }

      if (errors.Count > 0)
      {
        var errorText = new StringBuilder();
        errors.ForEach(e => errorText.AppendLine(e.Message));
        throw new Exception(string.Format("Unable to parse EDMX string:\n\n{0}", errorText));
      }
      return items;
    }

    private void ParseItems(StoreItemCollection items, List<ContextItem> filters, string nameSpace)
    {
      // Without an entity container the entity sets can't be looked up to tell tables from views,
      // so nothing is added.
      var container = items.FirstOrDefault(i => i.BuiltInTypeKind == BuiltInTypeKind.EntityContainer) as EntityContainer;
      if (container == null)
        return;

      // Items are sorted by their ToString text, so each list fills in that order.
      foreach (var item in items.OrderBy(i => i.ToString()))
      {
        var isChecked = false;
        // filters is an exclusion list matched on RawName. An item starts checked only when
        // filters is given and none of its entries has the same RawName; with null filters every
        // item starts unchecked.
        if (filters != null)
          isChecked = !filters.Any(f => f.RawName == item.ToString());

        if (item.BuiltInTypeKind == BuiltInTypeKind.EntityType)
        {
          // The entity set's store schema generator Type annotation separates views (value Views)
          // from tables; the set is looked up by the type's name, ignoring case.
          var type = container.GetEntitySetByName(((EntityType)item).Name, true).MetadataProperties["http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator:Type"].Value.ToString();
          var contextItem = new ContextItem { IsChecked = isChecked, RawName = item.ToString(), Name = ((EntityType)item).Name };
          if (type == "Views")
          {
            contextItem.IsView = true;
            Views.Add(contextItem);
          }
          else
            Tables.Add(contextItem);
        }
        else if (item.BuiltInTypeKind == BuiltInTypeKind.EdmFunction)
        {
          var function = (EdmFunction)item;
          // Only functions in the SSDL namespace taken in ParseEdmx become stored procedures.
          if (function.NamespaceName == nameSpace)
          {
            // Read as a nullable bool; StoredProceduresView shows only items where this is true.
            var isComposable = (bool?)function.MetadataProperties["IsComposableAttribute"].Value;
            var parameters = new List<Core.FunctionParameterWrapper>();
            foreach (var parameter in function.Parameters)
              parameters.Add(new Core.FunctionParameterWrapper { Name = parameter.Name, BaseTypeName = parameter.TypeUsage.EdmType.BaseType.Name, Mode = parameter.Mode.ToString() });

            // A function without a return parameter leaves BaseTypeName null, and
            // ReturnParameterIsNull records that case.
            var wrapper = new Core.EdmFunctionWrapper
            {
              Name = function.Name,
              BaseTypeName = function.ReturnParameter == null ? null : function.ReturnParameter.TypeUsage.EdmType.BaseType.Name,
              NamespaceName = function.NamespaceName,
              Parameters = parameters,
              ReturnParameterIsNull = function.ReturnParameter == null
            };
            StoredProcedures.Add(new ContextItem { IsChecked = isChecked, RawName = item.ToString(), Name = function.Name, IsStoredProcedure = true, EdmFunction = wrapper, IsComposable = isComposable });
          }
        }
      }
    }

    /// <summary>
    /// Attaches each warning to the item named in its first single-quoted text, using the part
    /// after the last dot. For a warning containing 'dbo.Orders', quoted becomes 'dbo.Orders (the
    /// opening quote kept) and the name becomes Orders. Tables are searched first, then views, then
    /// stored procedures, and a warning that matches none goes to OrphanedWarnings. Warnings with
    /// no closing quote, or no dot in the quoted text, are skipped.
    /// </summary>
    private void ParseWarnings(IEnumerable<string> warnings)
    {
      // Any exception silently ends the loop, and the warnings attached so far stay in place.
      try
      {
        foreach (var warning in warnings)
        {
          var start = warning.IndexOf('\'');
          if (start < 0 || start == warning.Length)
            continue;
          var end = warning.IndexOf('\'', start + 1);
          if (end < 0)
            continue;
          var quoted = warning.Substring(start, end - start);
          var dot = quoted.LastIndexOf('.');
          if (dot < 0)
            continue;
          var name = quoted.Substring(dot + 1);

          var table = Tables.FirstOrDefault(t => t.Name == name);
          if (table != null)
          {
            table.Warning += (table.Warning.Length > 0 ? '\n' + warning : warning).Trim();
            continue;
          }
          var view = Views.FirstOrDefault(v => v.Name == name);
          if (view != null)
          {
            view.Warning += (view.Warning.Length > 0 ? '\n' + warning : warning).Trim();
            continue;
          }
          var storedProcedure = StoredProcedures.FirstOrDefault(s => s.Name == name);
          if (storedProcedure != null)
            storedProcedure.Warning += (storedProcedure.Warning.Length > 0 ? '\n' + warning : warning).Trim();
          else
            OrphanedWarnings = OrphanedWarnings + (OrphanedWarnings.Length > 0 ? '\n' + warning : warning).Trim();
        }
      }
      catch
      {
      }
    }

    public ObservableCollection<ContextItem> Tables
    {
      get { return m_Tables ?? (m_Tables = new ObservableCollection<ContextItem>()); }
    }

    public ObservableCollection<ContextItem> StoredProcedures
    {
      get { return m_StoredProcedures ?? (m_StoredProcedures = new ObservableCollection<ContextItem>()); }
    }

    public ObservableCollection<ContextItem> Views
    {
      get { return m_Views ?? (m_Views = new ObservableCollection<ContextItem>()); }
    }

    public ICollectionView StoredProceduresView
    {
      get
      {
        if (m_StoredProceduresView == null)
        {
          m_StoredProceduresView = CollectionViewSource.GetDefaultView(StoredProcedures);
          // Filters the default view of StoredProcedures, created on first access, so controls
          // bound to it list only composable functions; a null IsComposable counts as not
          // composable.
          m_StoredProceduresView.Filter = o => ((ContextItem)o).IsComposable == true;
        }
        return m_StoredProceduresView;
      }
    }

    /// <summary>
    /// Never returns null, so ParseWarnings can read Length before anything has been set. The
    /// setter raises change notification only when the text differs.
    /// </summary>
    public string OrphanedWarnings
    {
      get { return m_OrphanedWarnings ?? ""; }
      set
      {
        if (m_OrphanedWarnings != value)
        {
          m_OrphanedWarnings = value;
          RaisePropertyChanged("OrphanedWarnings");
        }
      }
    }

    public string GenerationErrors
    {
      get { return m_GenerationErrors; }
      set
      {
        if (m_GenerationErrors != value)
        {
          m_GenerationErrors = value;
          RaisePropertyChanged("GenerationErrors");
        }
      }
    }

    public Visibility GenerationErrorsVisibility
    {
      get { return m_GenerationErrorsVisibility; }
      set
      {
        if (m_GenerationErrorsVisibility != value)
        {
          m_GenerationErrorsVisibility = value;
          RaisePropertyChanged("GenerationErrorsVisibility");
        }
      }
    }

    /// <summary>
    /// Closes without setting DialogResult, so ShowDialog does not return true and callers treat
    /// the dialog as cancelled.
    /// </summary>
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Created once. Executing it sets DialogResult true, which is the only path by which UiMethods
    /// reads the selection; it can execute only while at least one item in any of the three lists
    /// is checked.
    /// </summary>
    public ICommand CommitCommand
    {
      get
      {
        return m_CommitCommand ?? (m_CommitCommand = new RelayCommand(
          p =>
          {
            DialogResult = true;
            Close();
          },
          p => Tables.Any(t => t.IsChecked) || Views.Any(v => v.IsChecked) || StoredProcedures.Any(s => s.IsChecked)));
      }
    }

    /// <summary>
    /// Each select/deselect handler sets IsChecked on every item of one list, which changes the
    /// outcome of CommitCommand's can-execute test.
    /// </summary>
    private void SelectAllTables(object sender, RoutedEventArgs e)
    {
      Tables.ForEach(t => t.IsChecked = true);
    }

    private void DeselectAllTables(object sender, RoutedEventArgs e)
    {
      Tables.ForEach(t => t.IsChecked = false);
    }

    private void SelectAllSps(object sender, RoutedEventArgs e)
    {
      StoredProcedures.ForEach(t => t.IsChecked = true);
    }

    private void DeselectAllSps(object sender, RoutedEventArgs e)
    {
      StoredProcedures.ForEach(t => t.IsChecked = false);
    }

    private void SelectAllViews(object sender, RoutedEventArgs e)
    {
      Views.ForEach(v => v.IsChecked = true);
    }

    private void DeselectAllViews(object sender, RoutedEventArgs e)
    {
      Views.ForEach(v => v.IsChecked = false);
    }
  }
}
