namespace Alrora.Core.HL7
{
	/// <summary>
	/// Extended organization name with 10 parts. Each part is created on first read and linked to
	/// this node with its position in Position.
	/// </summary>
	public  partial class XON : HL7Node
	{
		private Alrora.Core.HL7.ST organizationName;
		private Alrora.Core.HL7.IS organizationNameTypeCode;
		private Alrora.Core.HL7.NM idNumber;
		private Alrora.Core.HL7.NM identifierCheckDigit;
		private Alrora.Core.HL7.ID checkDigitScheme;
		private Alrora.Core.HL7.HD assigningAuthority;
		private Alrora.Core.HL7.ID identifierTypeCode;
		private Alrora.Core.HL7.HD assigningFacility;
		private Alrora.Core.HL7.ID nameRepresentationCode;
		private Alrora.Core.HL7.ST organizationIdentifier;

		/// <summary>
		/// Position 3. The NM is created lazily with Position set to 3. In XCN the ID number is an ST
		/// instead, so values here go through the NM type.
		/// </summary>
		public Alrora.Core.HL7.NM IDNumber_03
		{
			get
			{
				XON xON = this;
				Alrora.Core.HL7.NM nMs = this.idNumber;
				Alrora.Core.HL7.NM nM;
				if (nMs == null)
				{
					nM = new Alrora.Core.HL7.NM();
					nM.Parent = this;
					nM.Position = 3;
					nMs = nM;
				}
				Alrora.Core.HL7.NM nM1 = nMs;
				xON.idNumber = nMs;
				return nM1;
			}
		}

		/// <summary>
		/// Position 6. The HD is created lazily with Position set to 6, separate from the facility at
		/// position 8.
		/// </summary>
		public Alrora.Core.HL7.HD AssigningAuthority_06
		{
			get
			{
				XON xON = this;
				Alrora.Core.HL7.HD hDs = this.assigningAuthority;
				Alrora.Core.HL7.HD hD;
				if (hDs == null)
				{
					hD = new Alrora.Core.HL7.HD();
					hD.Parent = this;
					hD.Position = 6;
					hDs = hD;
				}
				Alrora.Core.HL7.HD hD1 = hDs;
				xON.assigningAuthority = hDs;
				return hD1;
			}
		}

		/// <summary>
		/// Position 8. The HD is created lazily with Position set to 8.
		/// </summary>
		public Alrora.Core.HL7.HD AssigningFacility_08
		{
			get
			{
				XON xON = this;
				Alrora.Core.HL7.HD hDs = this.assigningFacility;
				Alrora.Core.HL7.HD hD;
				if (hDs == null)
				{
					hD = new Alrora.Core.HL7.HD();
					hD.Parent = this;
					hD.Position = 8;
					hDs = hD;
				}
				Alrora.Core.HL7.HD hD1 = hDs;
				xON.assigningFacility = hDs;
				return hD1;
			}
		}

		/// <summary>
		/// Position 5. The ID is created lazily with Position set to 5.
		/// </summary>
		public Alrora.Core.HL7.ID CheckDigitScheme_05
		{
			get
			{
				XON xON = this;
				Alrora.Core.HL7.ID iDs = this.checkDigitScheme;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 5;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xON.checkDigitScheme = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 4. The NM is created lazily with Position set to 4. In XCN the check digit is an ST
		/// instead.
		/// </summary>
		public Alrora.Core.HL7.NM IdentifierCheckDigit_04
		{
			get
			{
				XON xON = this;
				Alrora.Core.HL7.NM nMs = this.identifierCheckDigit;
				Alrora.Core.HL7.NM nM;
				if (nMs == null)
				{
					nM = new Alrora.Core.HL7.NM();
					nM.Parent = this;
					nM.Position = 4;
					nMs = nM;
				}
				Alrora.Core.HL7.NM nM1 = nMs;
				xON.identifierCheckDigit = nMs;
				return nM1;
			}
		}

		/// <summary>
		/// Position 7. The ID is created lazily with Position set to 7.
		/// </summary>
		public Alrora.Core.HL7.ID IdentifierTypeCode_07
		{
			get
			{
				XON xON = this;
				Alrora.Core.HL7.ID iDs = this.identifierTypeCode;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 7;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xON.identifierTypeCode = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 10. The ST is created lazily with Position set to 10.
		/// </summary>
		public Alrora.Core.HL7.ST OrganizationIdentifier_10
		{
			get
			{
				XON xON = this;
				Alrora.Core.HL7.ST sTs = this.organizationIdentifier;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 10;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xON.organizationIdentifier = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 9. The ID is created lazily with Position set to 9.
		/// </summary>
		public Alrora.Core.HL7.ID NameRepresentationCode_09
		{
			get
			{
				XON xON = this;
				Alrora.Core.HL7.ID iDs = this.nameRepresentationCode;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 9;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xON.nameRepresentationCode = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 1. The ST is created lazily with Position set to 1.
		/// </summary>
		public Alrora.Core.HL7.ST OrganizationName_01
		{
			get
			{
				XON xON = this;
				Alrora.Core.HL7.ST sTs = this.organizationName;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 1;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xON.organizationName = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 2. The IS is created lazily with Position set to 2.
		/// </summary>
		public Alrora.Core.HL7.IS OrganizationNameTypeCode_02
		{
			get
			{
				XON xON = this;
				Alrora.Core.HL7.IS iSs = this.organizationNameTypeCode;
				Alrora.Core.HL7.IS iS;
				if (iSs == null)
				{
					iS = new Alrora.Core.HL7.IS();
					iS.Parent = this;
					iS.Position = 2;
					iSs = iS;
				}
				Alrora.Core.HL7.IS iS1 = iSs;
				xON.organizationNameTypeCode = iSs;
				return iS1;
			}
		}

		public XON()
		{
		}
	}
}
