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

        private class TwoObxResolver : IPathResolver
        {
            // OBX 1 and 2 exist; OBX-5 repeats twice in OBX 1 only.
            public SeekResult TryGet(HL7Path path, out string val)
            {
                val = null;
                if (path.Segment != "OBX" || path.SegmentRepeat > 2) return SeekResult.SegmentNotFound;
                if (path.Field != 5 || (path.SegmentRepeat == 2 ? path.Repeat > 1 : path.Repeat > 2)) return SeekResult.NotFound;
                val = "v" + path.SegmentRepeat + "." + path.Repeat;
                return SeekResult.Found;
            }
        }

        [Fact]
        public void HL7PathResolver_walks_the_repeats_of_wildcard_paths()
        {
            var resolver = new HL7PathResolver { Resolver = new TwoObxResolver() };
            var path = new HL7Path("OBX", -1, 5, -1, 1, 1);

            Assert.Equal("v1.1", resolver[path]);
            Assert.True(resolver.Next());
            Assert.Equal("v1.2", resolver[path]);
            Assert.True(resolver.Next());
            Assert.Equal("v2.1", resolver[path]);
            Assert.False(resolver.Next());

            Assert.Throws<HL7PathResolverException>(() => new HL7PathResolver()[path]);
        }
    }
}
