/*
 * Data-contract types describe a named schema item, flagged as a stored procedure or not, together
 * with its columns. An item displays as its name, prefixed with "exec " for stored procedures, and
 * equals another item with the same name and flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Alrora.Share
{
   [DataContract]
   public class SchemaItemContainer
   {
      private string name;
      /// <summary>
      /// Starts as an empty collection, but the setter can replace it, including with null.
      /// </summary>
      private ObservableCollection<SchemaColumn> schemaInfo = new ObservableCollection<SchemaColumn>();
      private bool isStoredProcedure;

      [DataMember]
      public string Name
      {
         get { return name; }
         set { name = value; }
      }

      [DataMember]
      public ObservableCollection<SchemaColumn> SchemaInfo
      {
         get { return schemaInfo; }
         set { schemaInfo = value; }
      }

      [DataMember]
      public bool IsStoredProcedure
      {
         get { return isStoredProcedure; }
         set { isStoredProcedure = value; }
      }

      public override string ToString()
      {
         return IsStoredProcedure ? "exec " + Name : Name;
      }

      public override bool Equals(object obj)
      {
         var target = obj as SchemaItemContainer;

         // The name comparison is ordinal and case-sensitive, and the column lists are not
         // compared.
         return target != null && Name == target.Name && IsStoredProcedure == target.IsStoredProcedure;
      }
   }

   /// <summary>
   /// One column of a schema item, holding its name, type text and position.
   /// </summary>
   [DataContract]
   public class SchemaColumn
   {
      private string name;
      private string type;
      private int index;

      [DataMember]
      public string Name
      {
         get { return name; }
         set { name = value; }
      }

      [DataMember]
      public string Type
      {
         get { return type; }
         set { type = value; }
      }

      [DataMember]
      public int Index
      {
         get { return index; }
         set { index = value; }
      }
   }
}
