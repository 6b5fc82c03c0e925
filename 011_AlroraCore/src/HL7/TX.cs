namespace Alrora.Core.HL7
{
    /// <summary>
    /// Text Data
    /// </summary>
    public class TX : HL7ValueNode
    {
    }
}
