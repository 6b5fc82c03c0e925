namespace Alrora.Core.HL7
{
	/// <summary>
	/// Wave source component with two name parts. Each is created on first read and linked back to
	/// this node.
	/// </summary>
	public  class WVS : HL7Node
	{
		private Alrora.Core.HL7.ST sourceOneName;
		private Alrora.Core.HL7.ST sourceTwoName;

		public Alrora.Core.HL7.ST SourceOneName_01
		{
			// Position 1. The ST is created once, with Parent set to this node and Position set to 1, and
			// is cached.
			get
			{
				WVS wVS = this;
				Alrora.Core.HL7.ST sTs = this.sourceOneName;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 1;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				wVS.sourceOneName = sTs;
				return sT1;
			}
		}

		public Alrora.Core.HL7.ST SourceTwoName_02
		{
			// Position 2. This works the same way, with Position set to 2.
			get
			{
				WVS wVS = this;
				Alrora.Core.HL7.ST sTs = this.sourceTwoName;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 2;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				wVS.sourceTwoName = sTs;
				return sT1;
			}
		}

		public WVS()
		{
		}
	}
}
