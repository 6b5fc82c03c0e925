namespace Alrora.Core.HL7
{
    /// <summary>
    /// Sequence ID
    /// </summary>
    public class SI : HL7ValueNode
    {
    }
}
