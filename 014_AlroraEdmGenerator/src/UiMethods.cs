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
    /// <summary>
    /// Shows the selection dialog and returns the unchecked items as the new filter list. A null
    /// result means the user cancelled. A non-null list passed in is cleared and refilled in place,
    /// so the caller's own list changes too.
    /// </summary>
    public static List<ContextItem> SelectTables(string edmxString, List<ContextItem> filters)
    {
      try
      {
        var selectTablesWindow = new SelectContextTables(edmxString, filters) { WindowStartupLocation = WindowStartupLocation.CenterOwner };
        WPFHelpers.SetWindowOwner(selectTablesWindow);
        if (filters == null)
          filters = new List<ContextItem>();
        var result = selectTablesWindow.ShowDialog();
        if (result == true)
        {
          filters.Clear();
          filters.AddRange(selectTablesWindow.Tables.Where(t => !t.IsChecked).ToList());
          filters.AddRange(selectTablesWindow.Views.Where(v => !v.IsChecked).ToList());
          filters.AddRange(selectTablesWindow.StoredProcedures.ToList());
        }
        else
          return null;

        return filters;
      }
      catch (Exception ex)
      {
        // On any failure the caller gets its filters back untouched, so a bad Edmx does not wipe
        // earlier choices.
        MessageDialog.ShowFormat("Operation Failed", true, MessageDialogStyle.Ok, "Failed to parse entity information from Edmx file: {0}", ex);
        return filters;
      }
    }
  }
}
