using Alrora.Core;
using Alrora.Share;

namespace Alrora.SystemDevice.Documentation
{
    [DevicePlugin(
        "Documentation Device",
        "Provides channel-level documentation",
        DeviceDefinitionFlags.SystemCategory,
        null,
        null,
        typeof(DocumentationConfigurationFactory)
        )]
    public class DocumentationDevice : VelreVanBaseDevice<DocumentationConfiguration>
    {
        public override bool DeviceChangesMessage
        {
            get { return false; }
        }

        public override void ProcessMessage(Alrora.Core.IMessageContext context)
        {
        }
    }
}
