/*
 * Wraps the three fields of the ISD segment, positions 1 to 3, as properties. Each creates its
 * field object on first read, binds it to the segment and the position, and returns the cached
 * object afterwards.
 */
namespace Alrora.Core.HL7
{
	public class ISD : BaseSegment
	{
		private NM referenceInteractionNumber;
		private CWE interactionTypeIdentifier;
		private CWE interactionActiveState;

		public ISD()
			: base("ISD")
		{
		}

		public NM ReferenceInteractionNumber_01
		{
			get
			{
				NM field = referenceInteractionNumber;
				NM created;
				if (field == null)
				{
					created = new NM();
					created.FieldIndex = 1;
					created.ParentSegment = Segment;
					field = created;
				}

				NM result = field;
				referenceInteractionNumber = field;
				return result;
			}
		}

		public CWE InteractionTypeIdentifier_02
		{
			get
			{
				CWE field = interactionTypeIdentifier;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 2;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				interactionTypeIdentifier = field;
				return result;
			}
		}

		public CWE InteractionActiveState_03
		{
			get
			{
				// Positions 2 and 3 are both CWE; only the FieldIndex and the backing field keep
				// them apart.
				CWE field = interactionActiveState;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 3;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				interactionActiveState = field;
				return result;
			}
		}
	}
}
