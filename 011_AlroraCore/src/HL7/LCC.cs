/*
 * Provides the four LCC segment positions as read-only properties that build and cache their
 * object on first read: a PL at 1, a CWE at 2, and repeating CWE lists at 3 and 4 bound to the
 * segment and position through the FieldNodeList constructor.
 */
namespace Alrora.Core.HL7
{
    public class LCC : BaseSegment
    {
        public LCC() : base("LCC") { }

	    private PL primaryKeyValue;
	    public PL PrimaryKeyValue_LCC_01
        {
            get
            {
				PL temp = this.primaryKeyValue;
				if (temp == null) {
					temp = new PL(); temp.Field = 1; temp.Segment = this.Segment; 
				}
				this.primaryKeyValue = temp;
				return temp;
            }
        }
	    private CWE locationDepartment;
	    public CWE LocationDepartment_02
        {
            get
            {
				CWE temp = this.locationDepartment;
				if (temp == null) {
					temp = new CWE(); temp.Field = 2; temp.Segment = this.Segment; 
				}
				this.locationDepartment = temp;
				return temp;
            }
        }
	    private FieldNodeList<CWE> accommodationType;
	    public FieldNodeList<CWE> AccommodationType_03
        {
            get
            {
				FieldNodeList<CWE> temp = this.accommodationType;
				// Positions 3 and 4 both repeat; each list is created once and then returned on
				// every later read.
				if (temp == null) { temp = new FieldNodeList<CWE>(this.Segment, 3); }
				this.accommodationType = temp;
				return temp;
            }
        }
	    private FieldNodeList<CWE> chargeCode;
	    public FieldNodeList<CWE> ChargeCode_04
        {
            get
            {
				FieldNodeList<CWE> temp = this.chargeCode;
				if (temp == null) { temp = new FieldNodeList<CWE>(this.Segment, 4); }
				this.chargeCode = temp;
				return temp;
            }
        }
    }
}
