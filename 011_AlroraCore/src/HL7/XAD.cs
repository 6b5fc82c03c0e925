namespace Alrora.Core.HL7
{
	/// <summary>
	/// Extended address with 23 parts. The properties are not declared in position order. The
	/// position of each part comes only from the Position value its getter assigns, which matches the
	/// number at the end of the property name.
	/// </summary>
	public  class XAD : HL7Node
	{
		private Alrora.Core.HL7.SAD streetAddress;
		private Alrora.Core.HL7.ST otherDesignation;
		private Alrora.Core.HL7.ST city;
		private Alrora.Core.HL7.ST stateOrProvince;
		private Alrora.Core.HL7.ST zipOrPostalCode;
		private Alrora.Core.HL7.ID country;
		private Alrora.Core.HL7.ID addressType;
		private Alrora.Core.HL7.ST otherGeographicDesignation;
		private Alrora.Core.HL7.IS countyParishCode;
		private Alrora.Core.HL7.IS censusTract;
		private Alrora.Core.HL7.ID addressRepresentationCode;
		private Alrora.Core.HL7.DR addressValidityRange;
		private Alrora.Core.HL7.DTM effectiveDate;
		private Alrora.Core.HL7.DTM expirationDate;
		private Alrora.Core.HL7.CWE expirationReason;
		private Alrora.Core.HL7.ID temporaryIndicator;
		private Alrora.Core.HL7.ID badAddressIndicator;
		private Alrora.Core.HL7.ID addressUsage;
		private Alrora.Core.HL7.ST addressee;
		private Alrora.Core.HL7.ST comment;
		private Alrora.Core.HL7.NM preferenceOrder;
		private Alrora.Core.HL7.CWE protectionCode;
		private Alrora.Core.HL7.EI addressIdentifier;

		/// <summary>
		/// Position 23. The EI is created on first read with Parent set to this node and Position set to
		/// 23, then cached. Any change to the number here must also change the name suffix.
		/// </summary>
		public Alrora.Core.HL7.EI AddressIdentifier_23
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.EI eIs = this.addressIdentifier;
				Alrora.Core.HL7.EI eI;
				if (eIs == null)
				{
					eI = new Alrora.Core.HL7.EI();
					eI.Parent = this;
					eI.Position = 23;
					eIs = eI;
				}
				Alrora.Core.HL7.EI eI1 = eIs;
				xAD.addressIdentifier = eIs;
				return eI1;
			}
		}

		/// <summary>
		/// Position 11. The ID is created once and cached, with Position set to 11.
		/// </summary>
		public Alrora.Core.HL7.ID AddressRepresentationCode_11
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ID iDs = this.addressRepresentationCode;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 11;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xAD.addressRepresentationCode = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 7. The ID is created lazily with Position set to 7.
		/// </summary>
		public Alrora.Core.HL7.ID AddressType_07
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ID iDs = this.addressType;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 7;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xAD.addressType = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 18. The ID is created lazily with Position set to 18.
		/// </summary>
		public Alrora.Core.HL7.ID AddressUsage_18
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ID iDs = this.addressUsage;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 18;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xAD.addressUsage = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 12. This DR part has its own parts, and the DR itself is linked to this node
		/// with Position set to 12.
		/// </summary>
		public Alrora.Core.HL7.DR AddressValidityRange_12
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.DR dRs = this.addressValidityRange;
				Alrora.Core.HL7.DR dR;
				if (dRs == null)
				{
					dR = new Alrora.Core.HL7.DR();
					dR.Parent = this;
					dR.Position = 12;
					dRs = dR;
				}
				Alrora.Core.HL7.DR dR1 = dRs;
				xAD.addressValidityRange = dRs;
				return dR1;
			}
		}

		/// <summary>
		/// Position 19. The ST is created lazily with Position set to 19.
		/// </summary>
		public Alrora.Core.HL7.ST Addressee_19
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ST sTs = this.addressee;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 19;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xAD.addressee = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 10. The IS is created lazily with Position set to 10.
		/// </summary>
		public Alrora.Core.HL7.IS CensusTract_10
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.IS iSs = this.censusTract;
				Alrora.Core.HL7.IS iS;
				if (iSs == null)
				{
					iS = new Alrora.Core.HL7.IS();
					iS.Parent = this;
					iS.Position = 10;
					iSs = iS;
				}
				Alrora.Core.HL7.IS iS1 = iSs;
				xAD.censusTract = iSs;
				return iS1;
			}
		}

		/// <summary>
		/// Position 17. The ID is created lazily with Position set to 17.
		/// </summary>
		public Alrora.Core.HL7.ID BadAddressIndicator_17
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ID iDs = this.badAddressIndicator;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 17;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xAD.badAddressIndicator = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 13. The DTM is created lazily with Position set to 13.
		/// </summary>
		public Alrora.Core.HL7.DTM EffectiveDate_13
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.DTM dTMs = this.effectiveDate;
				Alrora.Core.HL7.DTM dTM;
				if (dTMs == null)
				{
					dTM = new Alrora.Core.HL7.DTM();
					dTM.Parent = this;
					dTM.Position = 13;
					dTMs = dTM;
				}
				Alrora.Core.HL7.DTM dTM1 = dTMs;
				xAD.effectiveDate = dTMs;
				return dTM1;
			}
		}

		/// <summary>
		/// Position 14. The DTM is created lazily with Position set to 14.
		/// </summary>
		public Alrora.Core.HL7.DTM ExpirationDate_14
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.DTM dTMs = this.expirationDate;
				Alrora.Core.HL7.DTM dTM;
				if (dTMs == null)
				{
					dTM = new Alrora.Core.HL7.DTM();
					dTM.Parent = this;
					dTM.Position = 14;
					dTMs = dTM;
				}
				Alrora.Core.HL7.DTM dTM1 = dTMs;
				xAD.expirationDate = dTMs;
				return dTM1;
			}
		}

		/// <summary>
		/// Position 15. This CWE part has its own parts, and the CWE itself is linked here with Position
		/// set to 15.
		/// </summary>
		public Alrora.Core.HL7.CWE ExpirationReason_15
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.CWE cWEs = this.expirationReason;
				Alrora.Core.HL7.CWE cWE;
				if (cWEs == null)
				{
					cWE = new Alrora.Core.HL7.CWE();
					cWE.Parent = this;
					cWE.Position = 15;
					cWEs = cWE;
				}
				Alrora.Core.HL7.CWE cWE1 = cWEs;
				xAD.expirationReason = cWEs;
				return cWE1;
			}
		}

		/// <summary>
		/// Position 6. The ID is created lazily with Position set to 6.
		/// </summary>
		public Alrora.Core.HL7.ID Country_06
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ID iDs = this.country;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 6;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xAD.country = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 9. The IS is created lazily with Position set to 9.
		/// </summary>
		public Alrora.Core.HL7.IS CountyParishCode_09
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.IS iSs = this.countyParishCode;
				Alrora.Core.HL7.IS iS;
				if (iSs == null)
				{
					iS = new Alrora.Core.HL7.IS();
					iS.Parent = this;
					iS.Position = 9;
					iSs = iS;
				}
				Alrora.Core.HL7.IS iS1 = iSs;
				xAD.countyParishCode = iSs;
				return iS1;
			}
		}

		/// <summary>
		/// Position 1. This SAD part has its own parts and is linked here with Position set to 1. It is
		/// the only place in this class where a SAD is created.
		/// </summary>
		public Alrora.Core.HL7.SAD StreetAddress_01
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.SAD sADs = this.streetAddress;
				Alrora.Core.HL7.SAD sAD;
				if (sADs == null)
				{
					sAD = new Alrora.Core.HL7.SAD();
					sAD.Parent = this;
					sAD.Position = 1;
					sADs = sAD;
				}
				Alrora.Core.HL7.SAD sAD1 = sADs;
				xAD.streetAddress = sADs;
				return sAD1;
			}
		}

		/// <summary>
		/// Position 21. The NM is created lazily with Position set to 21.
		/// </summary>
		public Alrora.Core.HL7.NM PreferenceOrder_21
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.NM nMs = this.preferenceOrder;
				Alrora.Core.HL7.NM nM;
				if (nMs == null)
				{
					nM = new Alrora.Core.HL7.NM();
					nM.Parent = this;
					nM.Position = 21;
					nMs = nM;
				}
				Alrora.Core.HL7.NM nM1 = nMs;
				xAD.preferenceOrder = nMs;
				return nM1;
			}
		}

		/// <summary>
		/// Position 22. The CWE is created lazily with Position set to 22.
		/// </summary>
		public Alrora.Core.HL7.CWE ProtectionCode_22
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.CWE cWEs = this.protectionCode;
				Alrora.Core.HL7.CWE cWE;
				if (cWEs == null)
				{
					cWE = new Alrora.Core.HL7.CWE();
					cWE.Parent = this;
					cWE.Position = 22;
					cWEs = cWE;
				}
				Alrora.Core.HL7.CWE cWE1 = cWEs;
				xAD.protectionCode = cWEs;
				return cWE1;
			}
		}

		/// <summary>
		/// Position 3. The ST is created lazily with Position set to 3.
		/// </summary>
		public Alrora.Core.HL7.ST City_03
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ST sTs = this.city;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 3;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xAD.city = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 20. The ST is created lazily with Position set to 20.
		/// </summary>
		public Alrora.Core.HL7.ST Comment_20
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ST sTs = this.comment;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 20;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xAD.comment = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 2. The ST is created lazily with Position set to 2.
		/// </summary>
		public Alrora.Core.HL7.ST OtherDesignation_02
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ST sTs = this.otherDesignation;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 2;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xAD.otherDesignation = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 8. The ST is created lazily with Position set to 8.
		/// </summary>
		public Alrora.Core.HL7.ST OtherGeographicDesignation_08
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ST sTs = this.otherGeographicDesignation;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 8;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xAD.otherGeographicDesignation = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 16. The ID is created lazily with Position set to 16.
		/// </summary>
		public Alrora.Core.HL7.ID TemporaryIndicator_16
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ID iDs = this.temporaryIndicator;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 16;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xAD.temporaryIndicator = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 4. The ST is created lazily with Position set to 4.
		/// </summary>
		public Alrora.Core.HL7.ST StateOrProvince_04
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ST sTs = this.stateOrProvince;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 4;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xAD.stateOrProvince = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 5. The ST is created lazily with Position set to 5.
		/// </summary>
		public Alrora.Core.HL7.ST ZipOrPostalCode_05
		{
			get
			{
				XAD xAD = this;
				Alrora.Core.HL7.ST sTs = this.zipOrPostalCode;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 5;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xAD.zipOrPostalCode = sTs;
				return sT1;
			}
		}

		public XAD()
		{
		}
	}
}
