using System;
using System.Data;
using System.Linq;
using Alrora.Core.HL7;

namespace Alrora.Core.Convert {
    public partial class DataTableToHL7 {
        /// <summary>
        /// This function is a generic way to convert one or more datatables into an HL7 message, regardless of the table schema.
        /// 
        /// The algorithm used is as follows:
        /// 
        /// For each data table T specified as an argument:
        /// 1. Look at the name of the datatable, and use that as its message segment id.  If the id is not a valid HL7 id, it will use ZRO.  
        /// 2. Create a ZTP segment that lists out the table and its columns, with the first field being the order id, the second field being the segment id of the datatable, and then its columns.
        /// 3. For each data row R in T, append a segment with the segment id to the message, with the first field being the row number, and assign the value of each column C in R
        /// to field C + 3 of the segment.
        /// 
        /// This function is not recommend for data mapping as it lendly itself more toward debugging than any practical manipulation.
        /// </summary>
        /// <param name="tables"></param>
        /// <returns></returns>
        public static HL7Message Convert(params DataTable[] tables) {
            return Convert(null, -1, tables);
        }

        /// <summary>
        /// This function is a generic way to convert one or more datatables into an HL7 message, regardless of the table schema.  It is potentially helpful for debugging
        /// or checking the results of a query.
        /// 
        /// The convertFunc can be used to override the normal datatable to HL7 setter code.  It is invoked for each column of each row after the column value is set.
        /// It takes in as its arguments the datatable row and the row index, and returns a string which, when not null, replaces what would normally be set
        /// on the generic conversion algorithm.
        /// 
        /// The algorithm used is as follows:
        /// 
        /// For each data table T specified as an argument:
        /// 1. Look at the name of the datatable, and use that as its message segment id.  If the id is not a valid HL7 id, it will use ZRO.  
        /// 2. Create a ZTP segment that lists out the table and its columns, with the first field being the order id, the second field being the segment id of the datatable, and then its columns.
        /// 3. For each data row R in T, append a segment with the segment id to the message, with the first field being the row number, and assign the value of each column C in R
        /// to field C + 3 of the segment.
        /// 
        /// This function is not recommend for data mapping as it lendly itself more toward debugging than any practical manipulation.
        /// </summary>
        /// <param name="convertFunc"></param>
        /// <param name="tables"></param>
        /// <returns></returns>
        public static HL7Message Convert(Func<DataRow, int, string> convertFunc, params DataTable[] tables) {
            return Convert(convertFunc, -1, tables);
        }

        public static HL7Message Convert (DataTable table) {
            return Convert(null, -1, new DataTable[] { table });
        }

        public static HL7Message Convert(DataTable table, int row) {
            return Convert(null, row, new DataTable[] { table });
        }

        public static HL7Message Convert(Func<DataRow, int, string> convertFunc, DataTable table, int row) {
            return Convert(convertFunc, row, new DataTable[] { table });
        }


        /// <summary>
        /// All public overloads funnel here, and -1 for row selects all rows.
        /// </summary>
        private static HL7Message Convert(Func<DataRow, int, string> convertFunc, int row, params DataTable[] tables) {
            HL7Message msg = new HL7Message();

            // These header values are fixed and do not depend on the tables passed in.
            msg["MSH", 1, 3, 1, 1] = "CNXN";
            msg["MSH", 1, 11, 1, 1] = "P";
            msg["MSH", 1, 12, 1, 1] = "2.3";
            for (int i = 0; i < tables.Length; i++) {
                DataTable table = tables[i];
                // Only table names that pass IsSegmentValid become the segment id, uppercased.
                // Every other table gets ZRO, so several such tables share that id and are told
                // apart only by the ZTP segment before each block.
                string segid = HL7Segment.IsSegmentValid(table.TableName) ? table.TableName.ToUpperInvariant() : "ZRO";
                //Create first a ZTP segment with the names out
                HL7Segment ztp = msg.Segments.Append("ZTP");
                // This is the table's 1-based position in the arguments, so the second table
                // writes "2".
                ztp[1] = (i + 1).ToString();
                ztp[2] = segid;                
                for (int j = 0; j < table.Columns.Count; j++) {
                    DataColumn col = table.Columns[j];
                    // Column j lands in field j + 3, so three columns fill fields 3, 4 and 5. Row
                    // segments use the same positions, which keeps this header line in step with
                    // the data lines. Field 2 is left empty on row segments.
                    ztp[j + 3] = col.ColumnName;
                }

                // A row of -1 means every row. For row 4 the loop covers k = 4 only, since lastRow
                // is 5. Any other value must be a valid index, or Rows[k] throws.
                int firstRow = row == -1 ? 0 : row;
                int lastRow = row == -1 ? table.Rows.Count : row + 1;

                int convertedRows = 0;

                for (int k = firstRow; k < lastRow; k++) {
                    DataRow dataRow = table.Rows[k];
                    HL7Segment seg = msg.Segments.Append(segid);
                    // The row number counts converted rows from 1, not the table index. Converting
                    // only row 7 writes "1" here, while convertFunc still receives 7.
                    seg[1] = (++convertedRows).ToString();
                    for (int j = 0; j < dataRow.ItemArray.Length; j++) {                        
                        seg[j + 3] = msg.EncodingCharacters.EscapeValue(Val(dataRow, j));
                        if (convertFunc != null) {
                            // This runs once per column with the same row and table index every
                            // time. A non-null result therefore overwrites every column field of
                            // the row with one value.
                            string target = convertFunc(dataRow, k);
                            if(target != null)
                                seg[j + 3] = target;
                        }
                    }
                }
            }

            return msg;
        }
    }
}
