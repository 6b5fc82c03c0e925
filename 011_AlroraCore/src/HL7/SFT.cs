/*
 * Represents an SFT segment through six read-only properties, one per position, each building and
 * caching its field object on first read. On that first read, the getter sets FieldNumber to the
 * position and copies this segment's Segment value into the new object before storing it. Later
 * reads return the stored instance. The types are XON at 1, ST at 2 to 4, TX at 5 and DTM at 6,
 * and none is a repeating list.
 */
namespace Alrora.Core.HL7
{
    using System;

    public class SFT : BaseSegment
    {
        /// <summary>
        /// Software Vendor Organization (XON)
        /// </summary>
        private XON _SoftwareVendorOrganization_01;
        /// <summary>
        /// Software Certified Version Or Release Number (ST)
        /// </summary>
        private ST _SoftwareCertifiedVersionOrReleaseNumber_02;
        /// <summary>
        /// Software Product Name (ST)
        /// </summary>
        private ST _SoftwareProductName_03;
        /// <summary>
        /// Software Binary ID (ST)
        /// </summary>
        private ST _SoftwareBinaryID_04;
        /// <summary>
        /// Software Product Information (TX)
        /// </summary>
        private TX _SoftwareProductInformation_05;
        /// <summary>
        /// Software Install Date (DTM)
        /// </summary>
        private DTM _SoftwareInstallDate_06;

        /// <summary>
        /// The identifier "SFT" goes to BaseSegment; the six backing fields stay null until their
        /// getters run.
        /// </summary>
        public SFT() : base("SFT") { }

        /// <summary>
        /// SFT-1: Software Vendor Organization (XON) 
        /// </summary>
        public XON SoftwareVendorOrganization_01
        {
            // SoftwareVendorOrganization_01 is the only XON here. The first read creates it with
            // FieldNumber 1, and every later read returns that same object.
            get
            {

                XON retVal;
                retVal = this._SoftwareVendorOrganization_01;
                if ((this._SoftwareVendorOrganization_01 == null))
                {
                    this._SoftwareVendorOrganization_01 = new XON();
                    this._SoftwareVendorOrganization_01.FieldNumber = 1;
                    this._SoftwareVendorOrganization_01.Segment = this.Segment;
                    retVal = this._SoftwareVendorOrganization_01;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SFT-2: Software Certified Version Or Release Number (ST) 
        /// </summary>
        public ST SoftwareCertifiedVersionOrReleaseNumber_02
        {
            get
            {

                ST retVal;
                retVal = this._SoftwareCertifiedVersionOrReleaseNumber_02;
                if ((this._SoftwareCertifiedVersionOrReleaseNumber_02 == null))
                {
                    // Positions 2, 3 and 4 are all ST, so this FieldNumber 2 is the only thing
                    // that ties this ST to the version or release position.
                    this._SoftwareCertifiedVersionOrReleaseNumber_02 = new ST();
                    this._SoftwareCertifiedVersionOrReleaseNumber_02.FieldNumber = 2;
                    this._SoftwareCertifiedVersionOrReleaseNumber_02.Segment = this.Segment;
                    retVal = this._SoftwareCertifiedVersionOrReleaseNumber_02;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SFT-3: Software Product Name (ST) 
        /// </summary>
        public ST SoftwareProductName_03
        {
            // Reading SoftwareProductName_03 does not create the ST objects for positions 2 or 4,
            // because each position is built independently.
            get
            {

                ST retVal;
                retVal = this._SoftwareProductName_03;
                if ((this._SoftwareProductName_03 == null))
                {
                    this._SoftwareProductName_03 = new ST();
                    this._SoftwareProductName_03.FieldNumber = 3;
                    this._SoftwareProductName_03.Segment = this.Segment;
                    retVal = this._SoftwareProductName_03;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SFT-4: Software Binary ID (ST) 
        /// </summary>
        public ST SoftwareBinaryID_04
        {
            get
            {

                ST retVal;
                retVal = this._SoftwareBinaryID_04;
                if ((this._SoftwareBinaryID_04 == null))
                {
                    // A new ST is built only when _SoftwareBinaryID_04 is null, and its Segment is
                    // taken from this SFT at that moment.
                    this._SoftwareBinaryID_04 = new ST();
                    this._SoftwareBinaryID_04.FieldNumber = 4;
                    this._SoftwareBinaryID_04.Segment = this.Segment;
                    retVal = this._SoftwareBinaryID_04;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SFT-5: Software Product Information (TX) 
        /// </summary>
        public TX SoftwareProductInformation_05
        {
            // SoftwareProductInformation_05 is the one TX position; it is bound to 5 and cached
            // like the rest.
            get
            {

                TX retVal;
                retVal = this._SoftwareProductInformation_05;
                if ((this._SoftwareProductInformation_05 == null))
                {
                    this._SoftwareProductInformation_05 = new TX();
                    this._SoftwareProductInformation_05.FieldNumber = 5;
                    this._SoftwareProductInformation_05.Segment = this.Segment;
                    retVal = this._SoftwareProductInformation_05;
                }
                return retVal;
            }
        }

        /// <summary>
        /// SFT-6: Software Install Date (DTM) 
        /// </summary>
        public DTM SoftwareInstallDate_06
        {
            get
            {

                DTM retVal;
                retVal = this._SoftwareInstallDate_06;
                if ((this._SoftwareInstallDate_06 == null))
                {
                    // SoftwareInstallDate_06 uses DTM. The getter never returns null, since a
                    // missing DTM is created and bound before the return.
                    this._SoftwareInstallDate_06 = new DTM();
                    this._SoftwareInstallDate_06.FieldNumber = 6;
                    this._SoftwareInstallDate_06.Segment = this.Segment;
                    retVal = this._SoftwareInstallDate_06;
                }
                return retVal;
            }
        }
    }
}
