namespace Alrora.Core.HL7
{
	/// <summary>
	/// Extended clinician name with 23 parts. Each getter creates its part once, sets Parent to this
	/// node and Position to the part's position, and then caches it. The position always equals the
	/// suffix on the property name.
	/// </summary>
	public  partial class XCN : HL7Node
	{
		private Alrora.Core.HL7.ST idNumber;
		private Alrora.Core.HL7.FN familyName;
		private Alrora.Core.HL7.ST givenName;
		private Alrora.Core.HL7.ST secondAndFurtherGivenNames;
		private Alrora.Core.HL7.ST suffix;
		private Alrora.Core.HL7.ST prefix;
		private Alrora.Core.HL7.IS degree;
		private Alrora.Core.HL7.IS sourceTable;
		private Alrora.Core.HL7.HD assigningAuthority;
		private Alrora.Core.HL7.ID nameTypeCode;
		private Alrora.Core.HL7.ST identifierCheckDigit;
		private Alrora.Core.HL7.ID checkDigitScheme;
		private Alrora.Core.HL7.ID identifierTypeCode;
		private Alrora.Core.HL7.HD assigningFacility;
		private Alrora.Core.HL7.ID nameRepresentationCode;
		private Alrora.Core.HL7.CWE nameContext;
		private Alrora.Core.HL7.DR nameValidityRange;
		private Alrora.Core.HL7.ID nameAssemblyOrder;
		private Alrora.Core.HL7.DTM effectiveDate;
		private Alrora.Core.HL7.DTM expirationDate;
		private Alrora.Core.HL7.ST professionalSuffix;
		private Alrora.Core.HL7.CWE assigningJurisdiction;
		private Alrora.Core.HL7.CWE assigningAgencyOrDepartment;

		/// <summary>
		/// Position 23. The CWE is created lazily with Position set to 23.
		/// </summary>
		public Alrora.Core.HL7.CWE AssigningAgencyOrDepartment_23
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.CWE cWEs = this.assigningAgencyOrDepartment;
				Alrora.Core.HL7.CWE cWE;
				if (cWEs == null)
				{
					cWE = new Alrora.Core.HL7.CWE();
					cWE.Parent = this;
					cWE.Position = 23;
					cWEs = cWE;
				}
				Alrora.Core.HL7.CWE cWE1 = cWEs;
				xCN.assigningAgencyOrDepartment = cWEs;
				return cWE1;
			}
		}

		/// <summary>
		/// Position 9. The HD is created lazily with Position set to 9. The facility part at position 14
		/// has the same type but is a separate instance.
		/// </summary>
		public Alrora.Core.HL7.HD AssigningAuthority_09
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.HD hDs = this.assigningAuthority;
				Alrora.Core.HL7.HD hD;
				if (hDs == null)
				{
					hD = new Alrora.Core.HL7.HD();
					hD.Parent = this;
					hD.Position = 9;
					hDs = hD;
				}
				Alrora.Core.HL7.HD hD1 = hDs;
				xCN.assigningAuthority = hDs;
				return hD1;
			}
		}

		/// <summary>
		/// Position 14. The HD is created lazily with Position set to 14, and it is never shared with
		/// position 9.
		/// </summary>
		public Alrora.Core.HL7.HD AssigningFacility_14
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.HD hDs = this.assigningFacility;
				Alrora.Core.HL7.HD hD;
				if (hDs == null)
				{
					hD = new Alrora.Core.HL7.HD();
					hD.Parent = this;
					hD.Position = 14;
					hDs = hD;
				}
				Alrora.Core.HL7.HD hD1 = hDs;
				xCN.assigningFacility = hDs;
				return hD1;
			}
		}

		/// <summary>
		/// Position 22. The CWE is created lazily with Position set to 22.
		/// </summary>
		public Alrora.Core.HL7.CWE AssigningJurisdiction_22
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.CWE cWEs = this.assigningJurisdiction;
				Alrora.Core.HL7.CWE cWE;
				if (cWEs == null)
				{
					cWE = new Alrora.Core.HL7.CWE();
					cWE.Parent = this;
					cWE.Position = 22;
					cWEs = cWE;
				}
				Alrora.Core.HL7.CWE cWE1 = cWEs;
				xCN.assigningJurisdiction = cWEs;
				return cWE1;
			}
		}

		/// <summary>
		/// Position 12. The ID is created lazily with Position set to 12.
		/// </summary>
		public Alrora.Core.HL7.ID CheckDigitScheme_12
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ID iDs = this.checkDigitScheme;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 12;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xCN.checkDigitScheme = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 19. The DTM is created lazily with Position set to 19.
		/// </summary>
		public Alrora.Core.HL7.DTM EffectiveDate_19
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.DTM dTMs = this.effectiveDate;
				Alrora.Core.HL7.DTM dTM;
				if (dTMs == null)
				{
					dTM = new Alrora.Core.HL7.DTM();
					dTM.Parent = this;
					dTM.Position = 19;
					dTMs = dTM;
				}
				Alrora.Core.HL7.DTM dTM1 = dTMs;
				xCN.effectiveDate = dTMs;
				return dTM1;
			}
		}

		/// <summary>
		/// Position 20. The DTM is created lazily with Position set to 20.
		/// </summary>
		public Alrora.Core.HL7.DTM ExpirationDate_20
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.DTM dTMs = this.expirationDate;
				Alrora.Core.HL7.DTM dTM;
				if (dTMs == null)
				{
					dTM = new Alrora.Core.HL7.DTM();
					dTM.Parent = this;
					dTM.Position = 20;
					dTMs = dTM;
				}
				Alrora.Core.HL7.DTM dTM1 = dTMs;
				xCN.expirationDate = dTMs;
				return dTM1;
			}
		}

		/// <summary>
		/// Position 3. The ST is created lazily with Position set to 3. In XPN the given name sits at
		/// position 2, because XCN adds the ID number at position 1.
		/// </summary>
		public Alrora.Core.HL7.ST GivenName_03
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ST sTs = this.givenName;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 3;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xCN.givenName = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 11. The ST is created lazily with Position set to 11.
		/// </summary>
		public Alrora.Core.HL7.ST IdentifierCheckDigit_11
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ST sTs = this.identifierCheckDigit;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 11;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xCN.identifierCheckDigit = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 13. The ID is created lazily with Position set to 13.
		/// </summary>
		public Alrora.Core.HL7.ID IdentifierTypeCode_13
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ID iDs = this.identifierTypeCode;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 13;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xCN.identifierTypeCode = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 1. The ST is created lazily with Position set to 1, which shifts each name part one
		/// position later than in XPN.
		/// </summary>
		public Alrora.Core.HL7.ST IDNumber_01
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ST sTs = this.idNumber;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 1;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xCN.idNumber = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 17. The DR is created lazily with Position set to 17.
		/// </summary>
		public Alrora.Core.HL7.DR NameValidityRange_17
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.DR dRs = this.nameValidityRange;
				Alrora.Core.HL7.DR dR;
				if (dRs == null)
				{
					dR = new Alrora.Core.HL7.DR();
					dR.Parent = this;
					dR.Position = 17;
					dRs = dR;
				}
				Alrora.Core.HL7.DR dR1 = dRs;
				xCN.nameValidityRange = dRs;
				return dR1;
			}
		}

		/// <summary>
		/// Position 18. The ID is created lazily with Position set to 18.
		/// </summary>
		public Alrora.Core.HL7.ID NameAssemblyOrder_18
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ID iDs = this.nameAssemblyOrder;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 18;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xCN.nameAssemblyOrder = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 16. The CWE is created lazily with Position set to 16.
		/// </summary>
		public Alrora.Core.HL7.CWE NameContext_16
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.CWE cWEs = this.nameContext;
				Alrora.Core.HL7.CWE cWE;
				if (cWEs == null)
				{
					cWE = new Alrora.Core.HL7.CWE();
					cWE.Parent = this;
					cWE.Position = 16;
					cWEs = cWE;
				}
				Alrora.Core.HL7.CWE cWE1 = cWEs;
				xCN.nameContext = cWEs;
				return cWE1;
			}
		}

		/// <summary>
		/// Position 15. The ID is created lazily with Position set to 15.
		/// </summary>
		public Alrora.Core.HL7.ID NameRepresentationCode_15
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ID iDs = this.nameRepresentationCode;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 15;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xCN.nameRepresentationCode = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 10. The ID is created lazily with Position set to 10.
		/// </summary>
		public Alrora.Core.HL7.ID NameTypeCode_10
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ID iDs = this.nameTypeCode;
				Alrora.Core.HL7.ID iD;
				if (iDs == null)
				{
					iD = new Alrora.Core.HL7.ID();
					iD.Parent = this;
					iD.Position = 10;
					iDs = iD;
				}
				Alrora.Core.HL7.ID iD1 = iDs;
				xCN.nameTypeCode = iDs;
				return iD1;
			}
		}

		/// <summary>
		/// Position 2. This FN part has its own parts and is linked here with Position set to 2.
		/// </summary>
		public Alrora.Core.HL7.FN FamilyName_02
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.FN fNs = this.familyName;
				Alrora.Core.HL7.FN fN;
				if (fNs == null)
				{
					fN = new Alrora.Core.HL7.FN();
					fN.Parent = this;
					fN.Position = 2;
					fNs = fN;
				}
				Alrora.Core.HL7.FN fN1 = fNs;
				xCN.familyName = fNs;
				return fN1;
			}
		}

		/// <summary>
		/// Position 21. The ST is created lazily with Position set to 21.
		/// </summary>
		public Alrora.Core.HL7.ST ProfessionalSuffix_21
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ST sTs = this.professionalSuffix;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 21;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xCN.professionalSuffix = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 7. The IS is created lazily with Position set to 7.
		/// </summary>
		public Alrora.Core.HL7.IS Degree_07
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.IS iSs = this.degree;
				Alrora.Core.HL7.IS iS;
				if (iSs == null)
				{
					iS = new Alrora.Core.HL7.IS();
					iS.Parent = this;
					iS.Position = 7;
					iSs = iS;
				}
				Alrora.Core.HL7.IS iS1 = iSs;
				xCN.degree = iSs;
				return iS1;
			}
		}

		/// <summary>
		/// Position 8. The IS is created lazily with Position set to 8.
		/// </summary>
		public Alrora.Core.HL7.IS SourceTable_08
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.IS iSs = this.sourceTable;
				Alrora.Core.HL7.IS iS;
				if (iSs == null)
				{
					iS = new Alrora.Core.HL7.IS();
					iS.Parent = this;
					iS.Position = 8;
					iSs = iS;
				}
				Alrora.Core.HL7.IS iS1 = iSs;
				xCN.sourceTable = iSs;
				return iS1;
			}
		}

		/// <summary>
		/// Position 4. The ST is created lazily with Position set to 4.
		/// </summary>
		public Alrora.Core.HL7.ST SecondAndFurtherGivenNamesOrInitialsThereof_04
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ST sTs = this.secondAndFurtherGivenNames;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 4;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xCN.secondAndFurtherGivenNames = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 5. The ST is created lazily with Position set to 5.
		/// </summary>
		public Alrora.Core.HL7.ST Suffix_05
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ST sTs = this.suffix;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 5;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xCN.suffix = sTs;
				return sT1;
			}
		}

		/// <summary>
		/// Position 6. The ST is created lazily with Position set to 6.
		/// </summary>
		public Alrora.Core.HL7.ST Prefix_06
		{
			get
			{
				XCN xCN = this;
				Alrora.Core.HL7.ST sTs = this.prefix;
				Alrora.Core.HL7.ST sT;
				if (sTs == null)
				{
					sT = new Alrora.Core.HL7.ST();
					sT.Parent = this;
					sT.Position = 6;
					sTs = sT;
				}
				Alrora.Core.HL7.ST sT1 = sTs;
				xCN.prefix = sTs;
				return sT1;
			}
		}

		public XCN()
		{
		}
	}
}
