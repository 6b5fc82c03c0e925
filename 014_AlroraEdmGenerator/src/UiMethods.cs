/*
 * Shows SelectContextTables as a modal dialog owned by the current window and turns the user's
 * choice into a filter list. That list holds the unchecked tables and views plus every stored
 * procedure, each with its IsChecked state. One overload parses an EDMX string and the other takes
 * schema items already loaded. Both return null when the dialog is cancelled; otherwise they
 * refill and return the caller's list, or a new list when it was null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Alrora.Core;

namespace Alrora.EdmGenerator
{
  public static class UiMethods
  {
    public static List<ContextItem> SelectTables(string edmxString, List<ContextItem> filters)
    {
      try
      {
        // Parsing happens in this constructor, so a malformed EDMX goes to the catch block, which
        // shows the error and returns filters as passed, possibly null.
        var selectTablesWindow = new SelectContextTables(edmxString, filters) { WindowStartupLocation = WindowStartupLocation.CenterOwner };
        WPFHelpers.SetWindowOwner(selectTablesWindow);
        if (filters == null)
          filters = new List<ContextItem>();
        var result = selectTablesWindow.ShowDialog();
        if (result == true)
        {
          // The caller's list is cleared and refilled in place, and the same instance is returned.
          filters.Clear();
          filters.AddRange(selectTablesWindow.Tables.Where(t => !t.IsChecked).ToList());
          filters.AddRange(selectTablesWindow.Views.Where(v => !v.IsChecked).ToList());
          // Stored procedures are added whether checked or not and keep their IsChecked flag.
          filters.AddRange(selectTablesWindow.StoredProcedures.ToList());
        }
        else
          return null;

        return filters;
      }
      catch (Exception ex)
      {
        MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Failed to parse entity information from Edmx file: {0}", ex);
        return filters;
      }
    }

    /// <summary>
    /// The same selection over a database schema (tables, views and functions as the server lists
    /// them) instead of an Edmx: an item starts checked unless an unchecked filter of the same name
    /// excludes it; with no filters every item starts unchecked.
    /// </summary>
    public static List<ContextItem> SelectTables(List<ContextItem> schema, List<ContextItem> filters)
    {
      var selectTablesWindow = new SelectContextTables { WindowStartupLocation = WindowStartupLocation.CenterOwner };
      // The parameterless constructor doesn't set DataContext, so it is set here for the bindings.
      selectTablesWindow.DataContext = selectTablesWindow;
      foreach (var item in schema.OrderBy(i => i.NameWithNamespace))
      {
        // Matches on Name and treats only unchecked filters as exclusions. With filters holding an
        // unchecked Orders entry, Orders starts unchecked and every other item starts checked.
        item.IsChecked = filters != null && !filters.Any(f => f.Name == item.Name && !f.IsChecked);
        if (item.ItemType == SchemaItemType.View)
        {
          item.IsView = true;
          selectTablesWindow.Views.Add(item);
        }
        else if (item.ItemType == SchemaItemType.Func)
        {
          item.IsStoredProcedure = true;
          selectTablesWindow.StoredProcedures.Add(item);
        }
        else
          selectTablesWindow.Tables.Add(item);
      }
      WPFHelpers.SetWindowOwner(selectTablesWindow);
      if (filters == null)
        filters = new List<ContextItem>();
      // This overload has no catch, so exceptions reach the caller.
      if (selectTablesWindow.ShowDialog() != true)
        return null;

      filters.Clear();
      filters.AddRange(selectTablesWindow.Tables.Where(t => !t.IsChecked).ToList());
      filters.AddRange(selectTablesWindow.Views.Where(v => !v.IsChecked).ToList());
      filters.AddRange(selectTablesWindow.StoredProcedures.ToList());
      return filters;
    }
  }
}
