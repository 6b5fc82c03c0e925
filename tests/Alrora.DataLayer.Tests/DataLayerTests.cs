using System;
using System.Data.SqlClient;
using Alrora.Core;
using Alrora.DataLayer;
using Xunit;

namespace Alrora.DataLayer.Tests
{
    public class DataLayerTests
    {
        // Nothing listens on port 1 of this machine: a connection is refused at once.
        private const string AbsentServer = "Data Source=127.0.0.1,1;Initial Catalog=Alrora;User ID=alrora;Password=none;Connect Timeout=3";

        [Fact]
        public void EmbeddedModelLoadsAndMapsOntoTheEntityClasses()
        {
            ModelCheck.AssertModelMapsOntoContext(AlroraContext.GetEntityConnectionStringBuilder(AbsentServer).ToString(), typeof(AlroraContext));
        }

        [Fact]
        public void AbsentServerFailsTheStateUpdateWithTheServerError()
        {
            ChannelMethods.Instance.SetDefaultProviderConnectionString(AbsentServer);
            Assert.ThrowsAny<SqlException>(() => ChannelMethods.Instance.UpdateIsAliveStatus(Guid.NewGuid(), ChannelState.Running, ChannelState.Stopped, "test"));
        }
    }
}
