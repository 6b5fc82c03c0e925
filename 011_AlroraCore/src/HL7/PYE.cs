/*
 * Represents the PYE segment as seven position-numbered field objects. Each is created only on the
 * first read of its getter, tagged with its position as Sequence and the inherited Segment value,
 * then cached for later reads.
 */
using Alrora.Core;

namespace Alrora.Core.HL7
{
	//V23:PYE: Payee Segment
	public class PYE : BaseSegment
	{
		private SI setId;
		private IS payeeType;
		private IS payeeRelationshipToInvoice;
		/// <summary>
		/// Positions 4, 5 and 6 repeat and are held as FieldNodeList instances built from (Segment,
		/// position). Positions 1 to 3 and 7 are single objects.
		/// </summary>
		private FieldNodeList<XON> payeeIdentificationList;
		private FieldNodeList<XPN> payeePersonName;
		private FieldNodeList<XAD> payeeAddress;
		private IS paymentMethod;
	
		/// <summary>
		/// Hands the segment name to BaseSegment and builds no fields, so all seven backing fields
		/// start null.
		/// </summary>
		public PYE() : base("PYE") {}
	
		/// <summary>
		/// SetID_PYE (SI) 01
		/// </summary>
		public SI SetID_PYE_01 { get { return setId ?? (setId = new SI() { Sequence = 1, Segment = Segment }); } }

		/// <summary>
		/// PayeeType (IS) 02
		/// </summary>
		public IS PayeeType_02 { get { return payeeType ?? (payeeType = new IS() { Sequence = 2, Segment = Segment }); } }

		/// <summary>
		/// PayeeRelationshipToInvoice (IS) 03
		/// </summary>
		public IS PayeeRelationshipToInvoice_03 { get { return payeeRelationshipToInvoice ?? (payeeRelationshipToInvoice = new IS() { Sequence = 3, Segment = Segment }); } }

		/// <summary>
		/// PayeeIdentificationList (XON) 04
		/// </summary>
		public FieldNodeList<XON> PayeeIdentificationList_04 { get { return payeeIdentificationList ?? (payeeIdentificationList = new FieldNodeList<XON>(Segment, 4)); } }

		/// <summary>
		/// PayeePersonName (XPN) 05
		/// </summary>
		public FieldNodeList<XPN> PayeePersonName_05 { get { return payeePersonName ?? (payeePersonName = new FieldNodeList<XPN>(Segment, 5)); } }

		/// <summary>
		/// PayeeAddress (XAD) 06
		/// </summary>
		public FieldNodeList<XAD> PayeeAddress_06 { get { return payeeAddress ?? (payeeAddress = new FieldNodeList<XAD>(Segment, 6)); } }

		/// <summary>
		/// PaymentMethod (IS) 07
		/// </summary>
		public IS PaymentMethod_07 { get { return paymentMethod ?? (paymentMethod = new IS() { Sequence = 7, Segment = Segment }); } }
	}
	
}
