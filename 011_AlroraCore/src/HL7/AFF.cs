/*
 * Models the five fields of an AFF segment as cached wrapper properties bound by Field number to
 * the inherited Segment; field 4 is a FieldNodeList<DR>, so its date ranges are reached per repeat
 * rather than through a single wrapper.
 */
namespace Alrora.Core.HL7
{
    public class AFF : BaseSegment
    {
        public AFF() : base("AFF")
        {
        }

        #region Properties

        private SI _SetID_AFF;

        public SI SetID_AFF_01 { get { return _SetID_AFF ?? (_SetID_AFF = new SI { Parent = Segment, Field = 1 }); } }

        private XON _ProfessionalOrganization;

        public XON ProfessionalOrganization_02 { get { return _ProfessionalOrganization ?? (_ProfessionalOrganization = new XON { Parent = Segment, Field = 2 }); } }

        private XAD _ProfessionalOrganizationAddress;

        public XAD ProfessionalOrganizationAddress_03 { get { return _ProfessionalOrganizationAddress ?? (_ProfessionalOrganizationAddress = new XAD { Parent = Segment, Field = 3 }); } }

        /// <summary>
        /// Built by passing the segment and field 4 to the FieldNodeList constructor; iterating it
        /// yields one DR wrapper per repeat, numbered from 1.
        /// </summary>
        private FieldNodeList<DR> _ProfessionalOrganizationAffiliationDateRange;

        public FieldNodeList<DR> ProfessionalOrganizationAffiliationDateRange_04 { get { return _ProfessionalOrganizationAffiliationDateRange ?? (_ProfessionalOrganizationAffiliationDateRange = new FieldNodeList<DR>(Segment, 4)); } }

        private ST _ProfessionalAffiliationAdditionalInformation;

        public ST ProfessionalAffiliationAdditionalInformation_05 { get { return _ProfessionalAffiliationAdditionalInformation ?? (_ProfessionalAffiliationAdditionalInformation = new ST { Parent = Segment, Field = 5 }); } }

        #endregion
    }
}
