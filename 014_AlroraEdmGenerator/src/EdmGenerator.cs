using System;
using System.Collections.Generic;
using System.Data.Entity.Design;
using System.Data.Entity.Design.PluralizationServices;
using System.Data.Metadata.Edm;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Alrora.Core;

namespace Alrora.EdmGenerator
{
    /// <summary>
    /// Builds entity data models (EDMX) from a live database through the provider's store schema, splits and joins
    /// their store, conceptual and mapping parts, and generates the context code.
    /// </summary>
    public static class EdmGenerator
    {
        private const string EdmxNamespace = "http://schemas.microsoft.com/ado/2009/11/edmx";
        private const string StoreSchemaGeneratorNamespace = "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator";

        /// <summary>
        /// The EDMX of the database at <paramref name="connectionString"/>, without the unchecked
        /// <paramref name="filters"/>. The entity container is named "&lt;modelName&gt;Context_" plus 32 hex digits.
        /// </summary>
        public static string ModelGen(string connectionString, string provider, string modelName, bool generateForeignKeyProperties, IList<ContextItem> filters)
        {
            var storeGenerator = GenerateStore(provider, connectionString, modelName + "Model.Store", generateForeignKeyProperties,
                (filters ?? new List<ContextItem>()).Where(f => !f.IsChecked).Select(f => new EntityStoreSchemaFilterEntry(null, null, f.Name, FilterType(f), EntityStoreSchemaFilterEffect.Exclude)));

            var modelGenerator = new EntityModelSchemaGenerator(storeGenerator.EntityContainer, modelName + "Model", modelName + "Context_" + Guid.NewGuid().ToString("N"))
            {
                GenerateForeignKeyProperties = generateForeignKeyProperties,
                PluralizationService = PluralizationService.CreateService(new CultureInfo("en-US"))
            };
            ThrowOnErrors(modelGenerator.GenerateMetadata(EntityFrameworkVersions.Version3));

            var ssdl = Write(storeGenerator.WriteStoreSchema);
            var csdl = Write(modelGenerator.WriteModelSchema);
            var msl = Write(modelGenerator.WriteStorageMapping);
            return ToEdmx(csdl, ssdl, msl);
        }

        /// <summary>The tables, views and functions of the database, with their schema names.</summary>
        public static List<ContextItem> GetSchema(string provider, string connectionString)
        {
            var storeGenerator = GenerateStore(provider, connectionString, "Schema.Store", false, Enumerable.Empty<EntityStoreSchemaFilterEntry>());
            var items = new List<ContextItem>();
            foreach (var set in storeGenerator.EntityContainer.BaseEntitySets.OfType<EntitySet>())
            {
                items.Add(new ContextItem
                {
                    Name = set.ElementType.Name,
                    Namespace = Annotation(set, "Schema"),
                    ItemType = Annotation(set, "Type") == "Views" ? SchemaItemType.View : SchemaItemType.Table
                });
            }
            foreach (var function in storeGenerator.StoreItemCollection.GetItems<EdmFunction>().Where(f => f.NamespaceName == "Schema.Store"))
            {
                items.Add(new ContextItem { Name = function.Name, Namespace = (string)function.MetadataProperties["Schema"].Value, ItemType = SchemaItemType.Func });
            }
            return items;
        }

        /// <summary>The columns of one table or view, in database order.</summary>
        public static List<ColumnItem> GetTableColumns(string provider, string connectionString, string nameSpace, string itemName)
        {
            var filters = new[]
            {
                new EntityStoreSchemaFilterEntry(null, nameSpace, itemName, EntityStoreSchemaFilterObjectTypes.Table | EntityStoreSchemaFilterObjectTypes.View, EntityStoreSchemaFilterEffect.Allow)
            };
            var storeGenerator = GenerateStore(provider, connectionString, "Columns.Store", false, filters);
            var set = storeGenerator.EntityContainer.BaseEntitySets.OfType<EntitySet>().FirstOrDefault(s => s.ElementType.Name == itemName);
            var columns = new List<ColumnItem>();
            if (set == null)
                return columns;
            var position = 0;
            foreach (var property in set.ElementType.Properties)
            {
                Facet maxLength;
                columns.Add(new ColumnItem
                {
                    Name = property.Name,
                    Position = ++position,
                    IsNullable = property.Nullable,
                    DataType = property.TypeUsage.EdmType.Name,
                    MaxLength = property.TypeUsage.Facets.TryGetValue("MaxLength", false, out maxLength) && maxLength.Value is int ? (int?)maxLength.Value : null
                });
            }
            return columns;
        }

        public static XElement GetSsdlFromEdmx(XDocument edmx)
        {
            return Part(edmx, "StorageModels");
        }

        public static XElement GetCsdlFromEdmx(XDocument edmx)
        {
            return Part(edmx, "ConceptualModels");
        }

        public static XElement GetMslFromEdmx(XDocument edmx)
        {
            return Part(edmx, "Mappings");
        }

        /// <summary>Joins the conceptual, store and mapping parts into one EDMX document.</summary>
        public static string ToEdmx(string csdl, string ssdl, string msl)
        {
            XNamespace edmx = EdmxNamespace;
            var document = new XDocument(
                new XElement(edmx + "Edmx", new XAttribute("Version", "3.0"), new XAttribute(XNamespace.Xmlns + "edmx", EdmxNamespace),
                    new XElement(edmx + "Runtime",
                        new XElement(edmx + "StorageModels", XElement.Parse(ssdl, LoadOptions.PreserveWhitespace)),
                        new XElement(edmx + "ConceptualModels", XElement.Parse(csdl, LoadOptions.PreserveWhitespace)),
                        new XElement(edmx + "Mappings", XElement.Parse(msl, LoadOptions.PreserveWhitespace)))));
            return document.ToString();
        }

        /// <summary>
        /// The store model of an EDMX; its schema errors come back as text and each XML comment of the EDMX as a warning.
        /// </summary>
        public static StoreItemCollection ParseEdmx(string edmxString, out string errors, out List<string> warnings)
        {
            var ssdl = GetSsdlFromEdmx(XDocument.Parse(edmxString));
            IList<EdmSchemaError> schemaErrors;
            var items = MetadataItemCollectionFactory.CreateStoreItemCollection(new[] { ssdl.CreateReader() }, out schemaErrors);

            warnings = XDocument.Parse(edmxString).DescendantNodes().OfType<XComment>().Select(c => c.Value.Trim()).ToList();
            var errorText = new StringBuilder();
            foreach (var error in schemaErrors.Where(e => e.Severity == EdmSchemaErrorSeverity.Error))
                errorText.AppendLine(error.Message);
            errors = errorText.ToString();
            return items;
        }

        /// <summary>The functions (stored procedures) of the store model's own namespace.</summary>
        public static List<EdmFunctionWrapper> ParseItems(StoreItemCollection items, string errors)
        {
            if (!string.IsNullOrEmpty(errors))
                throw new Exception(string.Format("Unable to parse EDMX string:\n\n{0}", errors));

            // The provider's own functions are marked built-in; the rest come from the database.
            return items.GetItems<EdmFunction>()
                .Where(f => (bool?)f.MetadataProperties["BuiltInAttribute"].Value != true)
                .Select(f => new EdmFunctionWrapper
                {
                    Name = f.Name,
                    NamespaceName = f.NamespaceName,
                    BaseTypeName = f.ReturnParameter == null ? null : f.ReturnParameter.TypeUsage.EdmType.BaseType.Name,
                    IsComposable = (bool?)f.MetadataProperties["IsComposableAttribute"].Value,
                    Parameters = f.Parameters.Select(p => new FunctionParameterWrapper { Name = p.Name, BaseTypeName = p.TypeUsage.EdmType.BaseType.Name, Mode = p.Mode.ToString() }).ToList()
                })
                .ToList();
        }

        /// <summary>The object-context code of an EDMX's conceptual model, in C# or Visual Basic.</summary>
        public static string CodeGen(string edmx, bool csharp)
        {
            var generator = new EntityClassGenerator(csharp ? LanguageOption.GenerateCSharpCode : LanguageOption.GenerateVBCode);
            using (var writer = new StringWriter())
            {
                ThrowOnErrors(generator.GenerateCode(GetCsdlFromEdmx(XDocument.Parse(edmx)).CreateReader(), writer));
                return writer.ToString();
            }
        }

        private static EntityStoreSchemaGenerator GenerateStore(string provider, string connectionString, string namespaceName, bool generateForeignKeyProperties, IEnumerable<EntityStoreSchemaFilterEntry> filters)
        {
            var storeGenerator = new EntityStoreSchemaGenerator(provider, connectionString, namespaceName) { GenerateForeignKeyProperties = generateForeignKeyProperties };
            ThrowOnErrors(storeGenerator.GenerateStoreMetadata(filters, EntityFrameworkVersions.Version3));
            return storeGenerator;
        }

        private static XElement Part(XDocument edmx, string partName)
        {
            return edmx.Descendants().First(e => e.Name.LocalName == partName).Elements().First();
        }

        private static string Annotation(MetadataItem item, string name)
        {
            MetadataProperty property;
            return item.MetadataProperties.TryGetValue(StoreSchemaGeneratorNamespace + ":" + name, false, out property) ? property.Value as string : null;
        }

        private static EntityStoreSchemaFilterObjectTypes FilterType(ContextItem item)
        {
            if (item.IsStoredProcedure || item.ItemType == SchemaItemType.Func)
                return EntityStoreSchemaFilterObjectTypes.Function;
            return item.IsView || item.ItemType == SchemaItemType.View ? EntityStoreSchemaFilterObjectTypes.View : EntityStoreSchemaFilterObjectTypes.Table;
        }

        private static string Write(Action<XmlWriter> write)
        {
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
                write(writer);
            return text.ToString();
        }

        private static void ThrowOnErrors(IEnumerable<EdmSchemaError> errors)
        {
            var failures = errors.Where(e => e.Severity == EdmSchemaErrorSeverity.Error).Select(e => e.Message).ToList();
            if (failures.Count > 0)
                throw new InvalidOperationException(string.Join(Environment.NewLine, failures));
        }
    }
}
