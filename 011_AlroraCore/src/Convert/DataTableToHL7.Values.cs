using System;
using System.Data;
using System.Globalization;

namespace Alrora.Core.Convert {
    public partial class DataTableToHL7 {
        /// <summary>
        /// The text of a row's cell: empty for a null cell, otherwise the value in invariant
        /// culture.
        /// </summary>
        private static string Val(DataRow row, int column) {
            if (row.IsNull(column))
                return String.Empty;
            return System.Convert.ToString(row[column], CultureInfo.InvariantCulture);
        }
    }
}
