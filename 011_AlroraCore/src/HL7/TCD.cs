/*
 * Exposes positions 1 to 8 of a segment built with the identifier "TCD". Each getter creates its
 * field object once, with its Position and the inherited Segment, caches it, and returns it on
 * later reads. Field names are shared with TCC, but positions differ.
 */
namespace Alrora.Core.HL7
{
	public class TCD : BaseSegment
	{
		private CWE universalServiceIdentifier;
		private SN autoDilutionFactor;
		private SN rerunDilutionFactor;
		private SN preDilutionFactor;
		private SN endogenousContentOfPreDilutionDiluent;
		private ID automaticRepeatAllowed;
		private ID reflexAllowed;
		private CWE analyteRepeatStatus;

		/// <summary>
		/// Passes only the identifier to BaseSegment, and no field is built until read.
		/// </summary>
		public TCD() : base("TCD")
		{
		}

		public CWE UniversalServiceIdentifier_01
		{
			get
			{
				var field = universalServiceIdentifier;
				if (field == null)
				{
					field = new CWE { Position = 1, ParentSegment = Segment };
					universalServiceIdentifier = field;
				}
				return field;
			}
		}

		/// <summary>
		/// SN fills positions 2 to 5. The four getters differ only in Position and backing field,
		/// so a mismatch between them would make two properties claim the same position.
		/// </summary>
		public SN Auto_DilutionFactor_02
		{
			get
			{
				var field = autoDilutionFactor;
				if (field == null)
				{
					field = new SN { Position = 2, ParentSegment = Segment };
					autoDilutionFactor = field;
				}
				return field;
			}
		}

		public SN RerunDilutionFactor_03
		{
			get
			{
				var field = rerunDilutionFactor;
				if (field == null)
				{
					field = new SN { Position = 3, ParentSegment = Segment };
					rerunDilutionFactor = field;
				}
				return field;
			}
		}

		public SN Pre_DilutionFactor_04
		{
			get
			{
				var field = preDilutionFactor;
				if (field == null)
				{
					field = new SN { Position = 4, ParentSegment = Segment };
					preDilutionFactor = field;
				}
				return field;
			}
		}

		public SN EndogenousContentOfPre_DilutionDiluent_05
		{
			get
			{
				var field = endogenousContentOfPreDilutionDiluent;
				if (field == null)
				{
					field = new SN { Position = 5, ParentSegment = Segment };
					endogenousContentOfPreDilutionDiluent = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Position 6 here versus 10 in TCC for the same name. Callers get a different Position
		/// depending on the segment class.
		/// </summary>
		public ID AutomaticRepeatAllowed_06
		{
			get
			{
				var field = automaticRepeatAllowed;
				if (field == null)
				{
					field = new ID { Position = 6, ParentSegment = Segment };
					automaticRepeatAllowed = field;
				}
				return field;
			}
		}

		public ID ReflexAllowed_07
		{
			get
			{
				var field = reflexAllowed;
				if (field == null)
				{
					field = new ID { Position = 7, ParentSegment = Segment };
					reflexAllowed = field;
				}
				return field;
			}
		}

		/// <summary>
		/// Position 8 is the last field in this class.
		/// </summary>
		public CWE AnalyteRepeatStatus_08
		{
			get
			{
				var field = analyteRepeatStatus;
				if (field == null)
				{
					field = new CWE { Position = 8, ParentSegment = Segment };
					analyteRepeatStatus = field;
				}
				return field;
			}
		}
	}
}
