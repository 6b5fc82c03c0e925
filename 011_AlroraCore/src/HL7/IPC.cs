/*
 * Exposes the nine fields of the IPC segment as properties that build their field objects on first
 * read and return the cached object afterwards. Single-valued positions get a new object with
 * FieldIndex and ParentSegment set. Positions 6 and 8 repeat and get a FieldNodeList bound to the
 * segment and the position.
 */
namespace Alrora.Core.HL7
{
	/// <summary>
	/// Passes "IPC" to BaseSegment as the segment code.
	/// </summary>
	public class IPC : BaseSegment
	{
		private EI accessionIdentifier;
		private EI requestedProcedureId;
		private EI studyInstanceUid;
		private EI scheduledProcedureStepId;
		private CWE modality;

		private FieldNodeList<CWE> protocolCode;
		private EI scheduledStationName;
		private FieldNodeList<CWE> scheduledProcedureStepLocation;
		private ST scheduledStationAETitle;

		public IPC()
			: base("IPC")
		{
		}

		public EI AccessionIdentifier_01
		{
			get
			{
				// Four consecutive EI properties share one type and differ only by index, so the
				// FieldIndex value is the only thing telling positions 1 to 4 apart.
				EI field = accessionIdentifier;
				EI created;
				if (field == null)
				{
					created = new EI();
					created.FieldIndex = 1;
					created.ParentSegment = Segment;
					field = created;
				}

				EI result = field;
				accessionIdentifier = field;
				return result;
			}
		}

		public EI RequestedProcedureID_02
		{
			get
			{
				EI field = requestedProcedureId;
				EI created;
				if (field == null)
				{
					created = new EI();
					created.FieldIndex = 2;
					created.ParentSegment = Segment;
					field = created;
				}

				EI result = field;
				requestedProcedureId = field;
				return result;
			}
		}

		public EI StudyInstanceUID_03
		{
			get
			{
				EI field = studyInstanceUid;
				EI created;
				if (field == null)
				{
					created = new EI();
					created.FieldIndex = 3;
					created.ParentSegment = Segment;
					field = created;
				}

				EI result = field;
				studyInstanceUid = field;
				return result;
			}
		}

		public EI ScheduledProcedureStepID_04
		{
			get
			{
				EI field = scheduledProcedureStepId;
				EI created;
				if (field == null)
				{
					created = new EI();
					created.FieldIndex = 4;
					created.ParentSegment = Segment;
					field = created;
				}

				EI result = field;
				scheduledProcedureStepId = field;
				return result;
			}
		}

		public CWE Modality_05
		{
			get
			{
				CWE field = modality;
				CWE created;
				if (field == null)
				{
					created = new CWE();
					created.FieldIndex = 5;
					created.ParentSegment = Segment;
					field = created;
				}

				CWE result = field;
				modality = field;
				return result;
			}
		}

		public FieldNodeList<CWE> ProtocolCode_06
		{
			get
			{
				// Built once with position 6 and reused; position 8 below uses the same pattern
				// with its own list.
				FieldNodeList<CWE> list = protocolCode ?? new FieldNodeList<CWE>(Segment, 6);
				FieldNodeList<CWE> result = list;
				protocolCode = list;
				return result;
			}
		}

		public EI ScheduledStationName_07
		{
			get
			{
				// Position 7 is EI again, after the repeating position 6, so the EI positions are
				// not all contiguous.
				EI field = scheduledStationName;
				EI created;
				if (field == null)
				{
					created = new EI();
					created.FieldIndex = 7;
					created.ParentSegment = Segment;
					field = created;
				}

				EI result = field;
				scheduledStationName = field;
				return result;
			}
		}

		public FieldNodeList<CWE> ScheduledProcedureStepLocation_08
		{
			get
			{
				FieldNodeList<CWE> list = scheduledProcedureStepLocation ?? new FieldNodeList<CWE>(Segment, 8);
				FieldNodeList<CWE> result = list;
				scheduledProcedureStepLocation = list;
				return result;
			}
		}

		public ST ScheduledStationAETitle_09
		{
			get
			{
				// Position 9 is the only ST field in this segment and the last one modeled.
				ST field = scheduledStationAETitle;
				ST created;
				if (field == null)
				{
					created = new ST();
					created.FieldIndex = 9;
					created.ParentSegment = Segment;
					field = created;
				}

				ST result = field;
				scheduledStationAETitle = field;
				return result;
			}
		}
	}
}
