/*
 * Exposes the fourteen fields of an HL7 GP2 segment as typed, read-only properties on a
 * BaseSegment subclass. The constructor passes the segment identifier "GP2" to the base class.
 * Each getter passes its private backing field by reference, along with the field number from its
 * region title, to the inherited createField, and then returns that field. Callers therefore reach
 * every field through a getter rather than through the raw backing fields.
 */
namespace Alrora.Core.HL7
{
	/// <summary>
	/// Each property's numeric suffix repeats the position passed to createField, and the region
	/// title gives the same number. All three must stay equal when fields are added or renumbered,
	/// because the number alone decides which segment position a property is bound to.
	/// </summary>
	public class GP2 : BaseSegment
	{

		/// <summary>
		/// The literal "GP2" handed to the base constructor is the only place this class names its
		/// segment.
		/// </summary>
		public GP2() : base("GP2")
		{
		}

		#region GP2-1: IS RevenueCode -(RE)

		IS revenueCode;
		public IS RevenueCode_01
		{
			get
			{
				// Passing revenueCode by ref lets createField assign the backing field before the
				// getter returns it. Every getter calls createField again on each read, with no
				// null check of its own, and every later getter follows this same pattern with its
				// own position.
				createField(ref revenueCode, 1);
				return revenueCode;
			}
		}
		#endregion
		#region GP2-2: NM NumberOfServiceUnits -(O)

		NM numberOfServiceUnits;
		public NM NumberOfServiceUnits_02
		{
			get
			{
				createField(ref numberOfServiceUnits, 2);
				return numberOfServiceUnits;
			}
		}
		#endregion
		#region GP2-3: CP ChargePerUnit -(O)

		/// <summary>
		/// The property is named Charge_03 while its region title says ChargePerUnit; the number 3
		/// is what binds it to the segment position.
		/// </summary>
		CP charge;
		public CP Charge_03
		{
			get
			{
				createField(ref charge, 3);
				return charge;
			}
		}
		#endregion
		#region GP2-4: IS ReimbursementActionCode -(RE)

		IS reimbursementActionCode;
		public IS ReimbursementActionCode_04
		{
			get
			{
				createField(ref reimbursementActionCode, 4);
				return reimbursementActionCode;
			}
		}
		#endregion
		#region GP2-5: IS DenialOrRejectionCode -(O)

		IS denialOrRejectionCode;
		public IS DenialOrRejectionCode_05
		{
			get
			{
				createField(ref denialOrRejectionCode, 5);
				return denialOrRejectionCode;
			}
		}
		#endregion
		#region GP2-6: IS OCEEditCode -(O)

		/// <summary>
		/// Field 6 is typed FieldNodeList&lt;IS&gt; instead of a single IS, so callers get a list
		/// object and must pick entries from it; field 8 does the same.
		/// </summary>
		FieldNodeList<IS> oceEditCode;
		public FieldNodeList<IS> OCEEditCode_06
		{
			get
			{
				createField(ref oceEditCode, 6);
				return oceEditCode;
			}
		}
		#endregion
		#region GP2-7: CWE AmbulatoryPaymentClassificationCode -(O)

		CWE ambulatoryPaymentClassificationCode;
		public CWE AmbulatoryPaymentClassificationCode_07
		{
			get
			{
				createField(ref ambulatoryPaymentClassificationCode, 7);
				return ambulatoryPaymentClassificationCode;
			}
		}
		#endregion
		#region GP2-8: IS ModifierEditCode -(O)

		FieldNodeList<IS> modifierEditCode;
		public FieldNodeList<IS> ModifierEditCode_08
		{
			get
			{
				createField(ref modifierEditCode, 8);
				return modifierEditCode;
			}
		}
		#endregion
		#region GP2-9: IS PaymentAdjustmentCode -(O)

		IS paymentAdjustmentCode;
		public IS PaymentAdjustmentCode_09
		{
			get
			{
				createField(ref paymentAdjustmentCode, 9);
				return paymentAdjustmentCode;
			}
		}
		#endregion
		#region GP2-10: IS PackagingStatusCode -(O)

		IS packagingStatusCode;
		public IS PackagingStatusCode_10
		{
			get
			{
				createField(ref packagingStatusCode, 10);
				return packagingStatusCode;
			}
		}
		#endregion
		#region GP2-11: CP ExpectedCMSPaymentAmount -(O)

		CP expectedCmsPaymentAmount;
		public CP ExpectedCMSPaymentAmount_11
		{
			get
			{
				createField(ref expectedCmsPaymentAmount, 11);
				return expectedCmsPaymentAmount;
			}
		}
		#endregion
		#region GP2-12: IS ReimbursementTypeCode -(RE)

		IS reimbursementTypeCode;
		public IS ReimbursementTypeCode_12
		{
			get
			{
				// The RE, R or O marker in a region title is not checked by any getter; all
				// fourteen properties behave identically whatever their marker says.
				createField(ref reimbursementTypeCode, 12);
				return reimbursementTypeCode;
			}
		}
		#endregion
		#region GP2-13: CP Co_PayAmount -(O)

		CP coPayAmount;
		public CP Co_PayAmount_13
		{
			get
			{
				createField(ref coPayAmount, 13);
				return coPayAmount;
			}
		}
		#endregion
		#region GP2-14: NM PayRatePerServiceUnit -(O)

		NM payRatePerServiceUnit;
		public NM PayRatePerServiceUnit_14
		{
			get
			{
				createField(ref payRatePerServiceUnit, 14);
				return payRatePerServiceUnit;
			}
		}
		#endregion
	}

}
