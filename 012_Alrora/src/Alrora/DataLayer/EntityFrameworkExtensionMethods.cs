using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Text;   

namespace Alrora.DataLayer
{
    /// <summary>
    /// Extension helpers for ObjectContext change tracking, plus text dumps of ObjectStateManager
    /// entries for diagnostics.
    /// </summary>
    static class EntityFrameworkExtensionMethods
    {
        #region ObjectContext 
        /// <summary>
        /// Checks to see if the given entity is already attached to the context
        /// </summary>
        public static bool IsAttachedTo(this ObjectContext context, object entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");

            ObjectStateEntry entry;
            // An entry can exist in the state manager while detached, so only a non-detached entry
            // counts as attached.
            return context.ObjectStateManager.TryGetObjectStateEntry(entity, out entry) && entry.State != EntityState.Detached;
        }


        /// <summary>
        /// Attaches the given entity to the context if it is not already part of a set, and returns
        /// the matching existing entity if found.
        /// </summary>
        public static void AttachToOrGet<T>(this ObjectContext context, ObjectSet<T> objectSet, ref T entity) where T: class
        {
            ObjectStateEntry entry;
            bool attachNeeded;

            string entitySetName = objectSet.EntitySet.Name;
            // The lookup is by key, not by reference, so a different instance with the same key
            // resolves to the tracked one.
            if (context.ObjectStateManager.TryGetObjectStateEntry(context.CreateEntityKey(entitySetName, entity), out entry))
            {
                attachNeeded = (entry.State == EntityState.Detached);
                // The caller's reference is replaced with the tracked instance, so later edits go
                // to the object the context already follows.
                entity = (T)entry.Entity;
            }
            else
                attachNeeded = true;

            if (attachNeeded)
                context.AttachTo(entitySetName, entity);
        }


        /// <summary>
        /// Same as the ObjectSet overload, but for entities that carry their own key; the set name
        /// is passed in directly.
        /// </summary>
        public static void AttachToOrGet<T>(this ObjectContext context, string entitySetName, ref T entity) where T: IEntityWithKey
        {
            ObjectStateEntry entry;
            bool attachNeeded = false;

            if (context.ObjectStateManager.TryGetObjectStateEntry(context.CreateEntityKey(entitySetName, entity), out entry))
            {
                attachNeeded = (entry.State == EntityState.Detached);
                entity = (T)entry.Entity;
            }
            else
                attachNeeded = true;

            if (attachNeeded)
                context.AttachTo(entitySetName, entity);
        }

        #endregion


        #region DTFM ObjectStateManagerDumpExtension
        /// <summary>
        /// Produces a summary of a collection of changes to the Object State Manager
        /// </summary>
        public static string SummarizeChanges(this ObjectContext context)
        {
             // Unchanged entries are skipped, and entries with no Entity (relationship entries)
             // are dropped. Keys are printed and no identifier columns are added.
             string data = SummarizeChanges(context.ObjectStateManager.GetObjectStateEntries(
                                                                                  EntityState.Added |
                                                                                  EntityState.Deleted |
                                                                                  EntityState.Modified).Where(i => i.Entity != null), true);

             return data;
        }


        /// <summary>
        /// Writes one block per entry: the type name, the first key value if asked, the first
        /// matching identifier column, then the state and field lines.
        /// </summary>
        public static string SummarizeChanges(this IEnumerable<ObjectStateEntry> changes, bool printKey, params string[] identifiers)
        {
            StringBuilder sb = new StringBuilder(5 * 1024);
            
            foreach (ObjectStateEntry change in changes)
            {
                // GetObjectType maps a proxy type back to its entity type, so names match the
                // model rather than a generated subclass.
                Type objectType = ObjectContext.GetObjectType(change.Entity.GetType());
                sb.Append(objectType.Name);

                // Only the first key member is printed; the other members of a composite key are
                // left out.
                if (printKey && change.EntityKey.EntityKeyValues != null)
                {
                    var member = change.EntityKey.EntityKeyValues.FirstOrDefault();
                    if (member != null)
                        sb.AppendFormat(" {0}", member.ToString());
                }

                if (identifiers != null && identifiers.Length > 0)
                {
                    // Deleted entries have no current values, so their original values supply the
                    // identifier.
                    var currentValues = change.State == EntityState.Deleted ? change.OriginalValues : change.CurrentValues;
                    for (int i = 0; i < currentValues.FieldCount; i++)
                    {
                        // Names compare case-insensitively, and only the first field that matches
                        // any identifier is appended.
                        if (identifiers.Any(id => String.Compare(currentValues.GetName(i), id, true) == 0))
                        {
                            sb.Append(" [");
                            sb.Append(currentValues[i]);
                            sb.Append("]");
                            break;
                        }
                    }
                }

                if (change.State == EntityState.Modified)
                {
                    sb.Append(" - MODIFIED\n");
                    AppendFields(sb, change.OriginalValues, change.CurrentValues);
                }
                else if (change.State == EntityState.Added)
                {
                    sb.Append(" - ADDED\n");
                    AppendFields(sb, change.CurrentValues, null);
                }
                else
                {
                    // Any state other than Modified or Added is labelled DELETED; the
                    // ObjectContext overload only passes Added, Deleted and Modified entries.
                    sb.Append(" - DELETED\n");
                    AppendFields(sb, change.OriginalValues, null);
                }

                // A blank line separates entries.
                sb.AppendLine();
            }

            return sb.ToString();
        }


        /// <summary>
        /// Appends modified entity fields to the StringBuilder, skipping creation/modification fields because they are always modified by the server.
        /// </summary>
        static void AppendFields(StringBuilder builder, DbDataRecord record, DbDataRecord newValues)
        {
            // With newValues null every field is listed, otherwise only fields whose value
            // changed. Both records are read by the same ordinal, so they must share a field
            // layout.
            for (int i = 0; i < record.FieldCount; i++)
            {
                string name = record.GetName(i);
                
                if (String.Compare(name, "ModifiedDateTime", StringComparison.OrdinalIgnoreCase) == 0 ||
                    String.Compare(name, "CreatedDateTime", StringComparison.OrdinalIgnoreCase) == 0)
                    continue;

                if (newValues == null)
                    builder.AppendFormat("  {0}  {1}\n", name, FormatValue(record[i]));
                else
                {
                    object oldValue = record[i];
                    object newValue = newValues[i];
                    if(newValue.Equals(oldValue) == false)
                        builder.AppendFormat("  {0}  {1} => {2}\n", name, FormatValue(oldValue), FormatValue(newValue));
                }
            }
        }


        /// <summary>
        /// Adds quotes around non-numeric objects
        /// </summary>
        static string FormatValue(object val)
        {
            if (val == null || val is DBNull)
                return "null";
            // Only int, bool and long are left unquoted: 5 prints as 5, but a decimal 5.0 prints
            // as '5.0'.
            if (val is int || val is bool || val is long)
                return val.ToString();

            return "'" + val + "'";
        }
        #endregion


        #region DTDB ObjectStateManager Dump Extension
        #region Static Methods
        /// <summary>
        /// Convert a ObjectStateEntry to a more readable representation
        /// </summary>
        /// <param name="entry">ObjectStateEntry</param>
        /// <returns>String describing the ObjectStateEntry</returns>
        static string ObjectStateEntryToString(ObjectStateEntry entry)
        {
            // Produces text such as "\n- <b>Modified Entity : SetName </b>[Id = 5]". Dump keeps or
            // strips the bold tags depending on asHtml.
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("\n- <b>{0} ", entry.State.ToString());
            if (entry.EntityKey == null)
            {
                if (entry.EntitySet == null)
                    sb.Append("Entity : null </b>[null]");
                else
                    sb.AppendFormat("EntitySet : {0}</b>", entry.EntitySet.Name);
            }
            else
            {
                sb.AppendFormat("Entity : {0} </b>", entry.EntityKey.EntitySetName);
                // Temporary keys belong to added entities that are not yet saved and have no key
                // values to list.
                if (entry.EntityKey.IsTemporary)
                    sb.Append("[Temporary]");
                else
                    foreach (EntityKeyMember k in entry.EntityKey.EntityKeyValues)
                        sb.AppendFormat("[{0} = {1}]", k.Key, ObjectToString(k.Value));
            }

            return sb.ToString();

        }


        /// <summary>
        /// Convert an object to a more readable representation
        /// </summary>
        /// <param name="obj">Generic Object</param>
        /// <returns>String representation of object</returns>
        static string ObjectToString(Object obj)
        {
            //Adorn string with double quotes
            if (obj.GetType().Name == "String")
                return string.Format("\"{0}\"", obj.ToString());
            //Conver empty strings to null
            else if (obj.ToString() == "")
                return "null";
            return obj.ToString();
        }

        /// <summary>
        /// Convert Object State Manager contents to a more readable representation
        /// </summary>
        /// <param name="manager">The Object State Manager to be dumped</param>
        /// <param name="entityKey">The one entity key to be dumped (null = all)</param>
        /// <returns>A string representation of the Object State Manager contents</returns>
        static string Dump(this ObjectStateManager manager, IEnumerable<ObjectStateEntry> objectStateEntries, EntityKey entityKey, bool asHtml)
        {
            StringBuilder sb = new StringBuilder();
            //Only try to display all objects if no entity key was passed
            if (entityKey != null)
            {
                // A single key overrides any supplied entries. GetObjectStateEntry throws if that
                // key is not tracked.
                objectStateEntries = new List<ObjectStateEntry>();
                (objectStateEntries as List<ObjectStateEntry>).Add(manager.GetObjectStateEntry(entityKey));
            }
            else if (objectStateEntries == null)
                objectStateEntries = manager.GetObjectStateEntries(EntityState.Added).Union(manager.GetObjectStateEntries(EntityState.Modified).Union(manager.GetObjectStateEntries(EntityState.Deleted)));

            //Iterate thru each Object State Manager entry printing its contents
            sb.AppendFormat("ObjectStateManager entries : # {0}\n", objectStateEntries.Count());
            // The sequence is enumerated twice, once for the count above and once here.
            foreach (ObjectStateEntry cose in objectStateEntries)
            {
                //Display entry info
                sb.Append(ObjectStateEntryToString(cose));

                // Added entries list every current field and modified entries list only changed
                // properties. Deleted and unchanged entries get just the header line.
                if (cose.State == EntityState.Added)
                {
                    for (int fi = 0; fi < cose.CurrentValues.FieldCount; fi++)
                        sb.AppendFormat("\n\t- {0} = {1}", cose.CurrentValues.GetName(fi), ObjectToString(cose.CurrentValues[fi]));
                }
                else if (cose.State == EntityState.Modified)
                {
                    //Determine modifications
                    foreach (String propName in cose.GetModifiedProperties())
                        sb.AppendFormat("\n\t- {0} : {1} -> {2}", propName, ObjectToString(cose.OriginalValues[propName]), ObjectToString(cose.CurrentValues[propName]));
                }
            }
            // Replacement runs after all text is built, so every "\n", including those from
            // ObjectStateEntryToString, becomes a break.
            if (asHtml)
            {
                //replace new lines with HTML line breaks
                sb.Replace("\n", @"<br />");
                //replace tabs with 4 HTML spaces
                sb.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");
            }
            else
            {
                //Strip bold tags from text to make more console friendly
                sb.Replace("<b>", "");
                // Plain text keeps its newlines and tabs; only the bold tags are removed.
                sb.Replace("</b>", "");
            }

            return sb.ToString();
        }

        #endregion

        #region Extension Methods
        /// <summary>
        /// Dump Object State Manager contents to a more readable representation including all changed / pending entries
        /// </summary>
        /// <param name="manager">The Object State Manager to be dumped</param>
        /// <returns>A string representation of the Object State Manager contents</returns>
        public static string Dump(this ObjectStateManager manager)
        {
            // With neither entries nor a key, all Added, Modified and Deleted entries are listed.
            return Dump(manager, null, null, false);
        }

        /// <summary>
        /// Dump Object State Manager contents to a more readable representation for a subset of changed / pending entries
        /// </summary>
        /// <param name="manager">The Object State Manager to be dumped</param>
        /// <param name="objectStateEntries">An Object State Entry Collection to be dumped</param>
        /// <returns>A string representation of the Object State Manager contents</returns>
        public static string Dump(this ObjectStateManager manager, IEnumerable<ObjectStateEntry> objectStateEntries)
        {
            return Dump(manager, objectStateEntries, null, false);
        }

        /// <summary>
        /// Dump Object State Manager contents to a more readable representation for a single entity
        /// </summary>
        /// <param name="entityKey">The one entity key to be dumped (null = all)</param>
        /// <returns>A string representation of the Object State Manager contents</returns>
        public static string Dump(this ObjectStateManager manager, EntityKey entityKey)
        {
            return Dump(manager, (IEnumerable<ObjectStateEntry>)null, entityKey, false);
        }

        /// <summary>
        /// Dump Object State Manager contents to a more readable representation including all changed /pending entries
        /// formatted as an HTML string
        /// </summary>
        /// <param name="manager">The Object State Manager to be dumped</param>
        /// <returns>An HTML string representation of the Object State Manager contents</returns>
        public static string DumpAsHtml(this ObjectStateManager manager)
        {
            return Dump(manager, null, null, true);
        }

        /// <summary>
        /// Dump Object State Manager contents to a more readable representation for a subset of changed / pending entries
        /// formatted as an HTML string
        /// </summary>
        /// <param name="objectStateEntries">An Object State Entry Collection to be dumped</param>
        /// <returns>An HTML string representation of the Object State Manager contents</returns>
        public static string DumpAsHtml(this ObjectStateManager manager, IEnumerable<ObjectStateEntry> objectStateEntries)
        {
            return Dump(manager, objectStateEntries, null, true);
        }
    
        /// <summary>
        /// Dump Object State Manager contents to a more readable representation for a single entity
        /// formatted as an HTML string
        /// </summary>
        /// <param name="entityKey">The one entity key to be dumped (null = all)</param>
        /// <returns>An HTML string representation of the Object State Manager contents</returns>
        public static string DumpAsHtml(this ObjectStateManager manager, EntityKey entityKey)
        {
            return Dump(manager, null, entityKey, true);
        }
        #endregion
        #endregion
    }
}
