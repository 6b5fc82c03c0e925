using System.Collections.Generic;
using Alrora.Core;
using Xunit;

namespace Alrora.Core.Tests
{
    public class SafeObservableExtensionsTests
    {
        private class Server { public int Key; public string Name; }

        [Fact]
        public void UpdateItems_updates_matched_members_in_place_and_adds_nothing()
        {
            var first = new Server { Key = 1, Name = "old" };
            var members = new List<Server> { first, new Server { Key = 2, Name = "two" } };
            var status = new[] { new Server { Key = 1, Name = "new" }, new Server { Key = 3, Name = "three" } };

            members.UpdateItems<Server, Server>(status, (u, t) => u.Key == t.Key, (u, i) => u.Name = i.Name);

            Assert.Equal(2, members.Count);
            Assert.Same(first, members[0]);
            Assert.Equal("new", first.Name);
            Assert.Equal("two", members[1].Name);
        }
    }
}
