/*
 * Exposes positions 1 to 4 of a segment built with the identifier "STZ" as lazily created CWE
 * objects. Each is built on first read, carries its Position and the inherited Segment, and is
 * then cached.
 */
namespace Alrora.Core.HL7
{
	public class STZ : BaseSegment
	{
		private CWE sterilizationType;
		private CWE sterilizationCycle;
		private CWE maintenanceCycle;
		private CWE maintenanceType;

		public STZ() : base("STZ")
		{
		}

		/// <summary>
		/// All four properties share the CWE type, so each object's Position, 1 to 4 in declaration
		/// order, is what identifies it.
		/// </summary>
		public CWE SterilizationType_01
		{
			get
			{
				var field = sterilizationType;
				if (field == null)
				{
					field = new CWE { Position = 1, ParentSegment = Segment };
					sterilizationType = field;
				}
				return field;
			}
		}

		public CWE SterilizationCycle_02
		{
			get
			{
				var field = sterilizationCycle;
				if (field == null)
				{
					field = new CWE { Position = 2, ParentSegment = Segment };
					sterilizationCycle = field;
				}
				return field;
			}
		}

		public CWE MaintenanceCycle_03
		{
			get
			{
				var field = maintenanceCycle;
				if (field == null)
				{
					field = new CWE { Position = 3, ParentSegment = Segment };
					maintenanceCycle = field;
				}
				return field;
			}
		}

		public CWE MaintenanceType_04
		{
			get
			{
				var field = maintenanceType;
				if (field == null)
				{
					field = new CWE { Position = 4, ParentSegment = Segment };
					maintenanceType = field;
				}
				return field;
			}
		}
	}
}
