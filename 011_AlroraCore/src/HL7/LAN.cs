/*
 * Exposes the four LAN segment positions as properties that are created on first read and then
 * cached. Position 3 is a repeating FieldNodeList<CWE>, and the others are single SI or CWE
 * objects given their position and the inherited Segment when first read.
 */
namespace Alrora.Core.HL7
{
    public class LAN : BaseSegment
    {
        public LAN() : base("LAN") { }

	    private SI setId;
	    public SI SetID_LAN_01
        {
            get
            {
				SI temp = this.setId;
				if (temp == null) {
					temp = new SI(); temp.Field = 1; temp.Segment = this.Segment; 
				}
				this.setId = temp;
				return temp;
            }
        }
	    private CWE languageCode;
	    public CWE LanguageCode_02
        {
            get
            {
				CWE temp = this.languageCode;
				if (temp == null) {
					temp = new CWE(); temp.Field = 2; temp.Segment = this.Segment; 
				}
				this.languageCode = temp;
				return temp;
            }
        }
	    private FieldNodeList<CWE> languageAbilityCode;
	    public FieldNodeList<CWE> LanguageAbilityCode_03
        {
            get
            {
				FieldNodeList<CWE> temp = this.languageAbilityCode;
				// The list takes the segment and position 3 in its constructor; because it is
				// cached, all reads share one list.
				if (temp == null) { temp = new FieldNodeList<CWE>(this.Segment, 3); }
				this.languageAbilityCode = temp;
				return temp;
            }
        }
	    private CWE languageProficiencyCode;
	    public CWE LanguageProficiencyCode_04
        {
            get
            {
				CWE temp = this.languageProficiencyCode;
				if (temp == null) {
					temp = new CWE(); temp.Field = 4; temp.Segment = this.Segment; 
				}
				this.languageProficiencyCode = temp;
				return temp;
            }
        }
    }
}
