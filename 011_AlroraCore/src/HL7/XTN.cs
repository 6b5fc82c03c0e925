/*
 * Breaks an XTN value into eighteen typed component wrappers. Each property builds its wrapper on
 * first read with ParentNode set to this XTN and Field set to its component position, then keeps
 * it in a backing field so repeated reads return the same object. Nesting works through ParentNode
 * rather than Parent, the form the segment classes use for their field-level wrappers.
 */
namespace Alrora.Core.HL7
{
    public partial class XTN : HL7Node
    {
        /// <summary>
        /// Builds no components up front; a new XTN only gets wrappers for the components that are
        /// actually read.
        /// </summary>
        public XTN() : base()
        {

        }

        #region Properties

        private ST _TelephoneNumber;

        /// <summary>
        /// Component positions run 1 to 18 and match the numeric suffix on each property; the ST,
        /// ID, NM, DTM, CWE and EI wrappers all follow the same lazy pattern.
        /// </summary>
        public ST TelephoneNumber_01 { get { return _TelephoneNumber ?? (_TelephoneNumber = new ST { ParentNode = this, Field = 1 }); } }

        private ID _TelecommunicationUseCode;

        public ID TelecommunicationUseCode_02 { get { return _TelecommunicationUseCode ?? (_TelecommunicationUseCode = new ID { ParentNode = this, Field = 2 }); } }

        private ID _TelecommunicationEquipmentType;

        public ID TelecommunicationEquipmentType_03 { get { return _TelecommunicationEquipmentType ?? (_TelecommunicationEquipmentType = new ID { ParentNode = this, Field = 3 }); } }

        private ST _CommunicationAddress;

        public ST CommunicationAddress_04 { get { return _CommunicationAddress ?? (_CommunicationAddress = new ST { ParentNode = this, Field = 4 }); } }

        private NM _CountryCode;

        /// <summary>
        /// Country, area, local number and extension are NM wrappers at positions 5 to 8, separate
        /// from the ST telephone number at position 1.
        /// </summary>
        public NM CountryCode_05 { get { return _CountryCode ?? (_CountryCode = new NM { ParentNode = this, Field = 5 }); } }

        private NM _AreaCityCode;

        public NM AreaCityCode_06 { get { return _AreaCityCode ?? (_AreaCityCode = new NM { ParentNode = this, Field = 6 }); } }

        private NM _LocalNumber;

        public NM LocalNumber_07 { get { return _LocalNumber ?? (_LocalNumber = new NM { ParentNode = this, Field = 7 }); } }

        private NM _Extension;

        public NM Extension_08 { get { return _Extension ?? (_Extension = new NM { ParentNode = this, Field = 8 }); } }

        private ST _AnyText;

        public ST AnyText_09 { get { return _AnyText ?? (_AnyText = new ST { ParentNode = this, Field = 9 }); } }

        private ST _ExtensionPrefix;

        public ST ExtensionPrefix_10 { get { return _ExtensionPrefix ?? (_ExtensionPrefix = new ST { ParentNode = this, Field = 10 }); } }

        private ST _SpeedDialCode;

        public ST SpeedDialCode_11 { get { return _SpeedDialCode ?? (_SpeedDialCode = new ST { ParentNode = this, Field = 11 }); } }

        private ST _UnformattedTelephoneNumber;

        public ST UnformattedTelephoneNumber_12 { get { return _UnformattedTelephoneNumber ?? (_UnformattedTelephoneNumber = new ST { ParentNode = this, Field = 12 }); } }

        private DTM _EffectiveStartDate;

        public DTM EffectiveStartDate_13 { get { return _EffectiveStartDate ?? (_EffectiveStartDate = new DTM { ParentNode = this, Field = 13 }); } }

        private DTM _ExpirationDate;

        public DTM ExpirationDate_14 { get { return _ExpirationDate ?? (_ExpirationDate = new DTM { ParentNode = this, Field = 14 }); } }

        private CWE _ExpirationReason;

        public CWE ExpirationReason_15 { get { return _ExpirationReason ?? (_ExpirationReason = new CWE { ParentNode = this, Field = 15 }); } }

        private CWE _ProtectionCode;

        public CWE ProtectionCode_16 { get { return _ProtectionCode ?? (_ProtectionCode = new CWE { ParentNode = this, Field = 16 }); } }

        private EI _SharedTelecommunicationIdentifier;

        public EI SharedTelecommunicationIdentifier_17 { get { return _SharedTelecommunicationIdentifier ?? (_SharedTelecommunicationIdentifier = new EI { ParentNode = this, Field = 17 }); } }

        private NM _PreferenceOrder;

        /// <summary>
        /// Position 18 is the highest component this class exposes; any later position has no
        /// property here.
        /// </summary>
        public NM PreferenceOrder_18 { get { return _PreferenceOrder ?? (_PreferenceOrder = new NM { ParentNode = this, Field = 18 }); } }

        #endregion
    }
}
