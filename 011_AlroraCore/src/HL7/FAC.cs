using System;

namespace Alrora.Core.HL7
{
	/// <summary>
	/// FAC - Facility segment
	/// </summary>
	public class FAC : BaseSegment
	{
		/// <summary>
		/// FAC.1 - Facility ID
		/// </summary>
		private EI facilityID;
		/// <summary>
		/// FAC.2 - Facility Type
		/// </summary>
		private ID facilityType;
		/// <summary>
		/// FAC.3 - Facility Address
		/// </summary>
		private FieldNodeList<XAD> facilityAddress;
		/// <summary>
		/// FAC.4 - Facility Telecommunication
		/// </summary>
		private XTN facilityTelecommunication;
		/// <summary>
		/// FAC.5 - Contact Person
		/// </summary>
		private FieldNodeList<XCN> contactPerson;
		/// <summary>
		/// FAC.6 - Contact Title
		/// </summary>
		private FieldNodeList<ST> contactTitle;
		/// <summary>
		/// FAC.7 - Contact Address
		/// </summary>
		private FieldNodeList<XAD> contactAddress;
		/// <summary>
		/// FAC.8 - Contact Telecommunication
		/// </summary>
		private FieldNodeList<XTN> contactTelecommunication;
		/// <summary>
		/// FAC.9 - Signature Authority
		/// </summary>
		private FieldNodeList<XCN> signatureAuthority;
		/// <summary>
		/// FAC.10 - Signature Authority Title
		/// </summary>
		private ST signatureAuthorityTitle;
		/// <summary>
		/// FAC.11 - Signature Authority Address
		/// </summary>
		private FieldNodeList<XAD> signatureAuthorityAddress;
		/// <summary>
		/// FAC.12 - Signature Authority Telecommunication
		/// </summary>
		private XTN signatureAuthorityTelecommunication;

		/// <summary>
		/// This constructor initializes the FAC segment object.
		/// </summary>
		public FAC()
			: base("FAC")
		{
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.1 field
		/// </summary>
		public EI FacilityID_FAC_01
		{
			get 
			{
				// The EI is built once, on the first read, and kept in the field, so every later
				// read returns the same object instead of making a new one. The number 1 passed
				// here must match the FAC.1 position named in the property.
				return this.facilityID ?? (this.facilityID = new EI(1, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.2 field
		/// </summary>
		public ID FacilityType_02
		{
			get 
			{
				// Single-value field types take the field number first and the segment second. The
				// list type used for FAC.3 below takes them the other way round, so keep that
				// order when adding or renumbering fields.
				return this.facilityType ?? (this.facilityType = new ID(2, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.3 field
		/// </summary>
		public FieldNodeList<XAD> FacilityAddress_03
		{
			get 
			{
				// FAC.3 can repeat, so it is wrapped in a FieldNodeList of XAD. Here the segment
				// comes first and the field number second, the reverse of the single-value types.
				return this.facilityAddress ?? (this.facilityAddress = new FieldNodeList<XAD>(this.Segment, 3));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.4 field
		/// </summary>
		public XTN FacilityTelecommunication_04
		{
			get 
			{
				// FAC.4 is held as one XTN, not a list, although the contact and signature
				// telecommunication fields nearby are handled differently.
				return this.facilityTelecommunication ?? (this.facilityTelecommunication = new XTN(4, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.5 field
		/// </summary>
		public FieldNodeList<XCN> ContactPerson_05
		{
			get 
			{
				return this.contactPerson ?? (this.contactPerson = new FieldNodeList<XCN>(this.Segment, 5));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.6 field
		/// </summary>
		public FieldNodeList<ST> ContactTitle_06
		{
			get 
			{
				return this.contactTitle ?? (this.contactTitle = new FieldNodeList<ST>(this.Segment, 6));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.7 field
		/// </summary>
		public FieldNodeList<XAD> ContactAddress_07
		{
			get 
			{
				return this.contactAddress ?? (this.contactAddress = new FieldNodeList<XAD>(this.Segment, 7));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.8 field
		/// </summary>
		public FieldNodeList<XTN> ContactTelecommunication_08
		{
			get 
			{
				// FAC.8 repeats while FAC.4 does not. Changing one of them to or from a list
				// changes the public property type for every caller.
				return this.contactTelecommunication ?? (this.contactTelecommunication = new FieldNodeList<XTN>(this.Segment, 8));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.9 field
		/// </summary>
		public FieldNodeList<XCN> SignatureAuthority_09
		{
			get 
			{
				return this.signatureAuthority ?? (this.signatureAuthority = new FieldNodeList<XCN>(this.Segment, 9));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.10 field
		/// </summary>
		public ST SignatureAuthorityTitle_10
		{
			get 
			{
				// FAC.10 is a single ST even though FAC.6, the contact title, is a list of ST.
				return this.signatureAuthorityTitle ?? (this.signatureAuthorityTitle = new ST(10, this.Segment));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.11 field
		/// </summary>
		public FieldNodeList<XAD> SignatureAuthorityAddress_11
		{
			get 
			{
				return this.signatureAuthorityAddress ?? (this.signatureAuthorityAddress = new FieldNodeList<XAD>(this.Segment, 11));
			}
		}

		/// <summary>
		/// This property supports the retrieval of the FAC.12 field
		/// </summary>
		public XTN SignatureAuthorityTelecommunication_12
		{
			get 
			{
				// FAC.12 is the last field this class exposes. A field past 12 needs its own
				// backing field and property written in the same lazy form.
				return this.signatureAuthorityTelecommunication ?? (this.signatureAuthorityTelecommunication = new XTN(12, this.Segment));
			}
		}
	}
}
