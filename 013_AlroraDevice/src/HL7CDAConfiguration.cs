using System.Runtime.Serialization;
using System.Xml.Serialization;
using Alrora.Core;
using Alrora.Device.Properties;
using Alrora.Device.TransformDevice;
using Alrora.Share;

namespace Alrora.Device
{
    /// <summary>
    ///     Device Configuration Class for HL7 CDA.
    ///     Inherits from TransformDeviceConfiguration
    /// </summary>
    [DataContract]
    public class HL7CDAConfiguration : TransformDeviceConfiguration
    {
        /// <summary>
        /// This default Code refers to any custom methods you add to your device
        /// </summary>
        public override string BaseClassDefaultUserCode
        {
            get
            {
                // Any language other than Csharp falls through to the Visual Basic resource, so a
                // third language value would silently get VB code.
                return (BaseClassLanguage == Language.Csharp) ? Resources.HL7CDACommon_UserCode_CSharp : Resources.HL7CDACommon_UserCode_VisualBasic;
            }
        }

        /// <summary>
        /// This Default Code refers to any helper service references you add to your device
        /// </summary>
        public override string BaseClassDefaultInternalCode
        {
            get
            {
                // Same two-way choice as the user code: anything not Csharp gets the Visual Basic
                // internal code.
                return (BaseClassLanguage == Language.Csharp) ? Resources.HL7CDACommon_InternalCode_CSharp : Resources.HL7CDACommon_InternalCode_VisualBasic;
            }
        }
    }
}
