namespace Alrora.Core.HL7
{
	/// <summary>
	/// Wave channel component with two parts. Each part is created lazily and linked to this node
	/// through Parent and Position.
	/// </summary>
	public  class WVI : HL7Node
	{
		private Alrora.Core.HL7.NM channelNumber;
		private Alrora.Core.HL7.ST channelName;

		public Alrora.Core.HL7.NM ChannelNumber_01
		{
			// Position 1. The NM is created once and cached, and Position is 1. Values written into it
			// stay on this node because later reads return the same object.
			get
			{
				WVI wVI = this;
				Alrora.Core.HL7.NM nMs = this.channelNumber;
				Alrora.Core.HL7.NM nM;
				if (nMs == null)
				{
					nM = new Alrora.Core.HL7.NM();
					nM.Parent = this;
					nM.Position = 1;
					nMs = nM;
				}
				Alrora.Core.HL7.NM nM1 = nMs;
				wVI.channelNumber = nMs;
				return nM1;
			}
		}

		public Alrora.Core.HL7.ST ChannelName_02
		{
			// Position 2. This works the same way, with Position set to 2.
			get
			{
				WVI wVI = this;
				Alrora.Core.HL7.ST sTs = this.channelName;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 2;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				wVI.channelName = sTs;
				return sT1;
			}
		}

		public WVI()
		{
		}
	}
}
