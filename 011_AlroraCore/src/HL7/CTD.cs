using System;
using System.Xml.Serialization;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// HL7 Version 2.6.
    /// Chapter: 7 - Observation Reporting
    /// Section: 7 - CTD - contact data
    /// </summary>
    public class CTD : BaseSegment
    {
        #region 1 - ContactRole - CWE - O0001

        /// <summary>
        /// The contact role repeats, so field 1 is a list rather than a single CWE.
        /// </summary>
        private FieldNodeList<CWE> _contactRole01;

        /// <summary>
        /// Contact Role.
        /// </summary>
        public FieldNodeList<CWE> ContactRole_01
        {
            get => _contactRole01 ?? (_contactRole01 = new FieldNodeList<CWE>(Segment, 1));
        }

        #endregion

        #region 2 - ContactName - XPN - R0002

        /// <summary>
        /// CTD-2 is required, yet accessing it only creates the wrapper; whether a value is present
        /// is not checked here.
        /// </summary>
        private FieldNodeList<XPN> _contactName02;

        /// <summary>
        /// Contact Name.
        /// </summary>
        public FieldNodeList<XPN> ContactName_02
        {
            get => _contactName02 ?? (_contactName02 = new FieldNodeList<XPN>(Segment, 2));
        }

        #endregion

        #region 3 - ContactAddress - XAD - O0003

        private FieldNodeList<XAD> _contactAddress03;

        /// <summary>
        /// Contact address. The permanent contact address if the contact has an address; otherwise, this field  contains an alternate mailing address, phone number, or e-mail address. 
        /// </summary>
        public FieldNodeList<XAD> ContactAddress_03
        {
            get => _contactAddress03 ?? (_contactAddress03 = new FieldNodeList<XAD>(Segment, 3));
        }

        #endregion

        #region 4 - ContactLocation - PL - O0004

        /// <summary>
        /// Contact location does not repeat in this model, so it is a single PL at position 4,
        /// unlike the list fields around it.
        /// </summary>
        private PL _contactLocation04;

        /// <summary>
        /// Contact Location.
        /// </summary>
        public PL ContactLocation_04
        {
            get => _contactLocation04 ?? (_contactLocation04 = new PL { Position = 4, Segment = Segment });
        }

        #endregion

        #region 5 - ContactCommunicationInformation - XTN - O0005

        private FieldNodeList<XTN> _contactCommunicationInformation05;

        /// <summary>
        /// Contact Communication Information. This field may be null if the contact communication information is found in the associated 
        /// </summary>
        public FieldNodeList<XTN> ContactCommunicationInformation_05
        {
            // CTD-5 may be empty when communication details are carried elsewhere, so an empty
            // list here is a valid state.
            get => _contactCommunicationInformation05 ?? (_contactCommunicationInformation05 = new FieldNodeList<XTN>(Segment, 5));
        }

        #endregion

        #region 6 - PreferredMethodOfContact - CWE - O0006

        private CWE _preferredMethodOfContact06;

        /// <summary>
        /// Preferred Method of Contact. Identifies the preferred method of contacting either the contact person or their agent, if any. An agent may have been identified in field 7. 
        /// </summary>
        public CWE PreferredMethodOfContact_06
        {
            get => _preferredMethodOfContact06 ?? (_preferredMethodOfContact06 = new CWE { Position = 6, Segment = Segment });
        }

        #endregion

        #region 7 - ContactIdentifiers - PLN - O0007

        private FieldNodeList<PLN> _contactIdentifiers07;

        /// <summary>
        /// Contact Identifiers.
        /// </summary>
        public FieldNodeList<PLN> ContactIdentifiers_07
        {
            // CTD-7 is a list of PLN at field 7; CTD-6 may point to an agent identified there.
            get => _contactIdentifiers07 ?? (_contactIdentifiers07 = new FieldNodeList<PLN>(Segment, 7));
        }

        #endregion

        /// <summary>
        /// "CTD" must match the segment ID in the message.
        /// </summary>
        public CTD() : base("CTD")
        {
            
        }
    }
}
