using System;
using Alrora.Core;
using Alrora.Core.HL7;
using Xunit;

// Under Mono, test classes loading the engine's types at the same time now and then crash the
// runtime's class loader, so the classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alrora.Core.Tests
{
    public class CoreBaseTests
    {
        [Fact]
        public void Keywords_are_distinct_trimmed_and_stored_with_the_queue_separator()
        {
            var keywords = new Keywords();
            keywords.Set("MRN1|ACC2||mrn1");
            keywords.Add(" EXAM3 ");
            keywords.Add("   ");
            keywords.Add(null);

            Assert.Equal(3, keywords.Count);
            Assert.Equal("MRN1|ACC2|EXAM3", keywords.Get("|"));
        }

        [Fact]
        public void MapTable_maps_values_and_handles_unmatched_ones()
        {
            var table = new MapTable { MappingTableName = "Sex", NotMatchedValue = "U" };
            table.MappingItems.Add(new MappingTableItem { InValue = "M", OutValue = "Male" });
            table.MappingItems.Add(new MappingTableItem { InValue = "F", OutValue = "Female" });

            Assert.Equal("Female", table.Evaluate("f", false));
            Assert.Equal("U", table.Evaluate("f", true));
            Assert.Equal("U", table.Evaluate("X", false));
            Assert.True(table.EvaluateCondition("M", true));

            table.UnmatchedUnchanged = true;
            Assert.Equal("X", table.Evaluate("X", false));
            Assert.Equal("{M→Male, F→Female}", table.GetDescription());

            var functions = new BaseCustomFunctions { MapTables = { table } };
            Assert.Same(table, functions.MapTablesByName["sex"]);
        }

        [Fact]
        public void Line_diff_reports_changed_lines_as_delete_then_insert()
        {
            var diffs = new diff_match_patch().diff_lineMode("a\nb\nc\n", "a\nx\nc\nd\n");

            Assert.Equal(new[]
            {
                new Diff(Operation.EQUAL, "a\n"), new Diff(Operation.DELETE, "b\n"), new Diff(Operation.INSERT, "x\n"),
                new Diff(Operation.EQUAL, "c\n"), new Diff(Operation.INSERT, "d\n")
            }, diffs);
        }

        [Fact]
        public void HL7PathResolver_walks_the_repeats_of_wildcard_paths()
        {
            // OBX-5 repeats twice in the first OBX and once in the second.
            var message = HL7Message.Create("MSH|^~\\&|App|Fac|||20240101||ORU^R01|1|P|2.5\rOBX|1|TX|||a~b\rOBX|2|TX|||c\r");
            var resolver = new HL7PathResolver { Resolver = message };
            var path = new HL7Path("OBX[x]-5[x]");

            var values = new System.Collections.Generic.List<string>();
            do
                values.Add(resolver[path]);
            while (resolver.Next() && values.Count < 10);
            Assert.Equal(new[] { "a", "b", "c" }, values);

            Assert.Throws<HL7PathResolverException>(() => new HL7PathResolver()[path]);
        }
    }
}
