namespace Alrora.Core.HL7
{
	/// <summary>
	/// Represents an HL7 NDS message segment.
	/// </summary>
	public class NDS : BaseSegment
	{
	/// <summary>
	/// Each field object stays null until its property is first read, so an untouched field costs
	/// nothing.
	/// </summary>
	private NM notificationReferenceNumber;
	private DTM notificationDateTime;
	private CWE notificationAlertSeverity;
	private CWE notificationCode;

		/// <summary>
		/// Creates new NDS with default values.
		/// </summary>
		public NDS() : base("NDS") 
		{
		}

		/// <summary>
		/// NDS-1: Notification Reference Number - NM (Numeric).
		/// </summary>
		public NM NotificationReferenceNumber_01 {
			get{
				NDS thisNDS=this;
				NM retVal=notificationReferenceNumber;
				// The first read creates the field object, binds it to this segment at position 1
				// and caches it, so later reads return the same instance.
				if(retVal==null) {
					retVal=new NM();
					// FieldIndex is the 1-based HL7 position (NDS-1); it must match the property's
					// suffix, or values land in the wrong field.
					retVal.FieldIndex=1;
					retVal.ParentSegment=Segment;
					notificationReferenceNumber=retVal;
				}
				NM ret_b = retVal;
				// This stores the same instance already cached above, so it leaves the state
				// unchanged.
				thisNDS.notificationReferenceNumber=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NDS-2: Notification Date/Time - DTM (Date Time).
		/// </summary>
		public DTM NotificationDateTime_02 {
			get{
				NDS thisNDS=this;
				DTM retVal=notificationDateTime;
				if(retVal==null) {
					retVal=new DTM();
					retVal.FieldIndex=2;
					retVal.ParentSegment=Segment;
					notificationDateTime=retVal;
				}
				DTM ret_b = retVal;
				thisNDS.notificationDateTime=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NDS-3: Notification Alert Severity - CWE (Coded with Exceptions).
		/// </summary>
		public CWE NotificationAlertSeverity_03 {
			get{
				NDS thisNDS=this;
				CWE retVal=notificationAlertSeverity;
				if(retVal==null) {
					retVal=new CWE();
					retVal.FieldIndex=3;
					retVal.ParentSegment=Segment;
					notificationAlertSeverity=retVal;
				}
				CWE ret_b = retVal;
				thisNDS.notificationAlertSeverity=retVal;


				return ret_b; 
			}
		}
		/// <summary>
		/// NDS-4: Notification Code - CWE (Coded with Exceptions).
		/// </summary>
		public CWE NotificationCode_04 {
			get{
				NDS thisNDS=this;
				CWE retVal=notificationCode;
				if(retVal==null) {
					retVal=new CWE();
					retVal.FieldIndex=4;
					retVal.ParentSegment=Segment;
					notificationCode=retVal;
				}
				CWE ret_b = retVal;
				thisNDS.notificationCode=retVal;


				return ret_b; 
			}
		}
	}
}
