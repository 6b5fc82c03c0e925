/*
 * Maps the eight fields of the IPR segment to properties. Each property builds its field object on
 * first read, stamps it with its position and the owning Segment, and caches it so later reads
 * share the same instance. None of the positions repeat, so no FieldNodeList is used here.
 */
namespace Alrora.Core.HL7
{
	/// <summary>
	/// Calls BaseSegment with the code "IPR".
	/// </summary>
	public class IPR : BaseSegment
	{
		private EI iprIdentifier;
		private EI providerCrossReferenceIdentifier;
		private EI payerCrossReferenceIdentifier;
		private CWE iprStatus;
		private DTM iprDateTime;

		private CP adjudicatedPaidAmount;
		private DTM expectedPaymentDateTime;
		private ST iprChecksum;

		public IPR()
			: base("IPR")
		{
		}

		public EI IPRIdentifier_01
		{
			get
			{
				// Positions 1 to 3 are all EI, but each backing field caches its own distinct
				// object.
				EI field = iprIdentifier;
				EI created;
				if (field == null)
				{
					created = new EI();
					created.FieldIndex = 1;
					created.ParentSegment = Segment;
					field = created;
				}

				EI result = field;
				iprIdentifier = field;
				return result;
			}
		}

		public EI ProviderCrossReferenceIdentifier_02
		{
			get
			{
				EI field = providerCrossReferenceIdentifier;
				EI created;
				if (field == null)
				{
					created = new EI();
					created.FieldIndex = 2;
					created.ParentSegment = Segment;
					field = created;
				}

				EI result = field;
				providerCrossReferenceIdentifier = field;
				return result;
			}
		}

		public EI PayerCrossReferenceIdentifier_03
		{
			get
			{
				EI field = payerCrossReferenceIdentifier;
				EI created;
				if (field == null)
				{
					created = new EI();
					created.FieldIndex = 3;
					created.ParentSegment = Segment;
					field = created;
				}

				EI result = field;
				payerCrossReferenceIdentifier = field;
				return result;
			}
		}

		public CWE IPRStatus_04
		{
			get
			{
				CWE field = iprStatus;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 4;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				iprStatus = field;
				return result;
			}
		}

		public DTM IPRDateTime_05
		{
			get
			{
				DTM field = iprDateTime;
				DTM created;
				if (field == null)
				{
					created = new DTM();
					created.FieldIndex = 5;
					created.ParentSegment = Segment;
					field = created;
				}

				DTM result = field;
				iprDateTime = field;
				return result;
			}
		}

		public CP AdjudicatedPaidAmount_06
		{
			get
			{
				// Position 6 is the only CP field; it is built like the others, with index 6.
				CP field = adjudicatedPaidAmount;
				CP created;
				if (field == null)
				{
					created = new CP();
					created.FieldIndex = 6;
					created.ParentSegment = Segment;
					field = created;
				}

				CP result = field;
				adjudicatedPaidAmount = field;
				return result;
			}
		}

		public DTM ExpectedPaymentDateTime_07
		{
			get
			{
				DTM field = expectedPaymentDateTime;
				DTM created;
				if (field == null)
				{
					created = new DTM();
					created.FieldIndex = 7;
					created.ParentSegment = Segment;
					field = created;
				}

				DTM result = field;
				expectedPaymentDateTime = field;
				return result;
			}
		}

		public ST IPRChecksum_08
		{
			get
			{
				// Position 8 is held in an ST. This class only creates and caches the object and
				// computes nothing from its content.
				ST field = iprChecksum;
				ST created;
				if (field == null)
				{
					created = new ST();
					created.FieldIndex = 8;
					created.ParentSegment = Segment;
					field = created;
				}

				ST result = field;
				iprChecksum = field;
				return result;
			}
		}
	}
}
