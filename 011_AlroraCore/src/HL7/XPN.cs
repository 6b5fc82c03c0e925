namespace Alrora.Core.HL7
{
	/// <summary>
	/// Extended person name with 14 parts. The layout matches XCN without its identifier parts, so
	/// each shared name part sits one position earlier than in XCN. For example, the given name is
	/// 2 here and 3 there.
	/// </summary>
	public  class XPN : HL7Node
	{
		private Alrora.Core.HL7.FN familyName;
		private Alrora.Core.HL7.ST givenName;
		private Alrora.Core.HL7.ST secondAndFurtherGivenNames;
		private Alrora.Core.HL7.ST suffix;
		private Alrora.Core.HL7.ST prefix;
		private Alrora.Core.HL7.IS degree;
		private Alrora.Core.HL7.ID nameTypeCode;
		private Alrora.Core.HL7.ID nameRepresentationCode;
		private Alrora.Core.HL7.CWE nameContext;
		private Alrora.Core.HL7.DR nameValidityRange;
		private Alrora.Core.HL7.ID nameAssemblyOrder;
		private Alrora.Core.HL7.DTM effectiveDate;
		private Alrora.Core.HL7.DTM expirationDate;
		private Alrora.Core.HL7.ST professionalSuffix;

		/// <summary>
		/// Position 12. The DTM is created lazily with Position set to 12, compared with 19 in XCN.
		/// </summary>
		public Alrora.Core.HL7.DTM EffectiveDate_12
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.DTM dTMs = this.effectiveDate;
				Alrora.Core.HL7.DTM dTM;
				if (dTMs == null)
				{
					dTM = new Alrora.Core.HL7.DTM();
					dTM.Parent = this;
					dTM.Position = 12;
					dTMs = dTM;
				}
				Alrora.Core.HL7.DTM dTM1 = dTMs;
				xPN.effectiveDate = dTMs;
				return dTM1;
			}
		}

		/// <summary>
		/// Position 13. The DTM is created lazily with Position set to 13.
		/// </summary>
		public Alrora.Core.HL7.DTM ExpirationDate_13
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.DTM dTMs = this.expirationDate;
				Alrora.Core.HL7.DTM dTM;
				if (dTMs == null)
				{
					dTM = new Alrora.Core.HL7.DTM();
					dTM.Parent = this;
					dTM.Position = 13;
					dTMs = dTM;
				}
				Alrora.Core.HL7.DTM dTM1 = dTMs;
				xPN.expirationDate = dTMs;
				return dTM1;
			}
		}

		/// <summary>
		/// Position 2. The ST is created lazily with Position set to 2.
		/// </summary>
		public Alrora.Core.HL7.ST GivenName_02
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.ST sTs = this.givenName;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 2;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xPN.givenName = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 1. This FN part has its own parts and is linked here with Position set to 1.
		/// </summary>
		public Alrora.Core.HL7.FN FamilyName_01
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.FN fNs = this.familyName;
				Alrora.Core.HL7.FN fN;
				if (fNs == null)
				{
					fN = new Alrora.Core.HL7.FN();
					fN.Parent = this;
					fN.Position = 1;
					fNs = fN;
				}
				Alrora.Core.HL7.FN fN1 = fNs;
				xPN.familyName = fNs;
				return fN1;
			}
		}

		/// <summary>
		/// Position 11. The ID is created lazily with Position set to 11.
		/// </summary>
		public Alrora.Core.HL7.ID NameAssemblyOrder_11
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.ID iDs = this.nameAssemblyOrder;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 11;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xPN.nameAssemblyOrder = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 9. The CWE is created lazily with Position set to 9.
		/// </summary>
		public Alrora.Core.HL7.CWE NameContext_09
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.CWE cWEs = this.nameContext;
				Alrora.Core.HL7.CWE cWE;
				if (cWEs == null)
				{
					cWE = new Alrora.Core.HL7.CWE();
					cWE.Parent = this;
					cWE.Position = 9;
					cWEs = cWE;
				}
				Alrora.Core.HL7.CWE cWE1 = cWEs;
				xPN.nameContext = cWEs;
				return cWE1;
			}
		}

		/// <summary>
		/// Position 8. The ID is created lazily with Position set to 8.
		/// </summary>
		public Alrora.Core.HL7.ID NameRepresentationCode_08
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.ID iDs = this.nameRepresentationCode;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 8;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xPN.nameRepresentationCode = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 10. The DR is created lazily with Position set to 10.
		/// </summary>
		public Alrora.Core.HL7.DR NameValidityRange_10
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.DR dRs = this.nameValidityRange;
				Alrora.Core.HL7.DR dR;
				if (dRs == null)
				{
					dR = new Alrora.Core.HL7.DR();
					dR.Parent = this;
					dR.Position = 10;
					dRs = dR;
				}
				Alrora.Core.HL7.DR dR1 = dRs;
				xPN.nameValidityRange = dRs;
				return dR1;
			}
		}

		/// <summary>
		/// Position 7. The ID is created lazily with Position set to 7.
		/// </summary>
		public Alrora.Core.HL7.ID NameTypeCode_07
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.ID iDs = this.nameTypeCode;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 7;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xPN.nameTypeCode = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 14. The ST is created lazily with Position set to 14.
		/// </summary>
		public Alrora.Core.HL7.ST ProfessionalSuffix_14
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.ST sTs = this.professionalSuffix;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 14;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xPN.professionalSuffix = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 6. The IS is created lazily with Position set to 6.
		/// </summary>
		public Alrora.Core.HL7.IS Degree_06
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.IS iSs = this.degree;
				Alrora.Core.HL7.IS iS;
				if (iSs == null)
				{
					iS = new Alrora.Core.HL7.IS();
					iS.Parent = this;
					iS.Position = 6;
					iSs = iS;
				}
				Alrora.Core.HL7.IS iS1 = iSs;
				xPN.degree = iSs;
				return iS1;
			}
		}

		/// <summary>
		/// Position 3. The ST is created lazily with Position set to 3.
		/// </summary>
		public Alrora.Core.HL7.ST SecondAndFurtherGivenNamesOrInitialsThereof_03
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.ST sTs = this.secondAndFurtherGivenNames;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 3;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xPN.secondAndFurtherGivenNames = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 4. The ST is created lazily with Position set to 4.
		/// </summary>
		public Alrora.Core.HL7.ST Suffix_04
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.ST sTs = this.suffix;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 4;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xPN.suffix = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 5. The ST is created lazily with Position set to 5.
		/// </summary>
		public Alrora.Core.HL7.ST Prefix_05
		{
			get
			{
				XPN xPN = this;
				Alrora.Core.HL7.ST sTs = this.prefix;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 5;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xPN.prefix = sTs;
				return sT1;
			}
		}

		public XPN()
		{
		}
	}
}
