namespace Alrora.Core.HL7
{
	/// <summary>
	/// Value range component with two parts. Each part is created on first read and then cached, so
	/// repeated reads return the same instance.
	/// </summary>
	public  class VR : HL7Node
	{
		private Alrora.Core.HL7.ST firstDataCodeValue;
		private Alrora.Core.HL7.ST lastDataCodeValue;

		public Alrora.Core.HL7.ST FirstDataCodeValue_01
		{
			// Position 1. On the first read, a new ST is created with Parent set to this node and Position
			// set to 1. Later reads return that cached ST.
			get
			{
				VR vR = this;
				Alrora.Core.HL7.ST sTs = this.firstDataCodeValue;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 1;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				// The field is assigned on every read. Once set, it only ever receives its own
				// value again.
				vR.firstDataCodeValue = sTs;
				return sT1;
			}
		}

		public Alrora.Core.HL7.ST LastDataCodeValue_02
		{
			// Position 2. This works the same way as position 1, with Position set to 2.
			get
			{
				VR vR = this;
				Alrora.Core.HL7.ST sTs = this.lastDataCodeValue;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 2;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				vR.lastDataCodeValue = sTs;
				return sT1;
			}
		}

		public VR()
		{
		}
	}
}
