using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Alrora.DataLayer.Tests
{
    /// <summary>
    /// Checks an EDM model the way EF6 meets it at run time: it loads the model, validates the
    /// mapping and generates the views, compiles a query over every entity set to SQL, and holds
    /// each entity type against the CLR class of the context's DbSet (same property names, same
    /// primitive types and nullability, the navigations). EF's own class matching scans the whole
    /// assembly of the entity classes, which Mono cannot do for a WPF assembly, so the last part
    /// is done here on the classes themselves.
    /// </summary>
    public static class ModelCheck
    {
        public static void AssertModelMapsOntoContext(string entityConnectionString, Type contextType)
        {
            using (var connection = new EntityConnection(entityConnectionString))
            {
                var workspace = connection.GetMetadataWorkspace();
                var mapping = (StorageMappingItemCollection)workspace.GetItemCollection(DataSpace.CSSpace);
                var errors = new List<EdmSchemaError>();
                var views = mapping.GenerateViews(errors);
                Assert.Empty(errors);
                Assert.NotEmpty(views);

                var container = workspace.GetItems<EntityContainer>(DataSpace.CSpace).Single();
                foreach (var set in container.BaseEntitySets.OfType<EntitySet>())
                {
                    var key = set.ElementType.KeyMembers.First().Name;
                    using (var command = new EntityCommand("SELECT x.[" + key + "] FROM [" + container.Name + "].[" + set.Name + "] AS x", connection))
                    {
                        Assert.Contains("FROM [dbo].", command.ToTraceString());
                    }
                }

                var sets = contextType.GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)).ToList();
                Assert.NotEmpty(sets);
                foreach (var setProperty in sets)
                {
                    var clrType = setProperty.PropertyType.GetGenericArguments()[0];
                    var entityType = workspace.GetItems<EntityType>(DataSpace.CSpace).SingleOrDefault(t => t.Name == clrType.Name);
                    Assert.True(entityType != null, "no entity type for " + clrType.FullName);
                    foreach (var property in entityType.Properties)
                    {
                        var clrProperty = clrType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                                          ?? clrType.GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                        Assert.True(clrProperty != null, clrType.Name + "." + property.Name + " is missing");
                        Assert.True(ExpectedClrType(property, clrProperty.PropertyType), clrType.Name + "." + property.Name + " is " + clrProperty.PropertyType + ", the model says " + property.TypeName + (property.Nullable ? "?" : ""));
                    }
                    foreach (var navigation in entityType.NavigationProperties)
                    {
                        var clrProperty = clrType.GetProperty(navigation.Name, BindingFlags.Public | BindingFlags.Instance);
                        Assert.True(clrProperty != null, clrType.Name + "." + navigation.Name + " is missing");
                        var target = ((RefType)navigation.ToEndMember.TypeUsage.EdmType).ElementType.Name;
                        var isCollection = navigation.ToEndMember.RelationshipMultiplicity == RelationshipMultiplicity.Many;
                        var element = isCollection
                            ? clrProperty.PropertyType.GetInterfaces().Concat(new[] { clrProperty.PropertyType })
                                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>)).Select(i => i.GetGenericArguments()[0]).FirstOrDefault()
                            : clrProperty.PropertyType;
                        Assert.True(element != null && element.Name == target, clrType.Name + "." + navigation.Name + " does not lead to " + target);
                    }
                }
            }
        }

        private static bool ExpectedClrType(EdmProperty property, Type clrType)
        {
            var underlying = Nullable.GetUnderlyingType(clrType);
            var isNullableValue = underlying != null;
            var type = underlying ?? clrType;
            if (property.IsEnumType)
            {
                var enumType = (EnumType)property.TypeUsage.EdmType;
                return type.IsEnum && type.Name == enumType.Name && Enum.GetUnderlyingType(type) == enumType.UnderlyingType.ClrEquivalentType && isNullableValue == property.Nullable;
            }
            var expected = ((PrimitiveType)property.TypeUsage.EdmType).ClrEquivalentType;
            if (type != expected)
            {
                return false;
            }
            return !type.IsValueType || isNullableValue == property.Nullable;
        }
    }
}
