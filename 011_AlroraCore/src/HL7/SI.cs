namespace Alrora.Core.HL7
{
    /// <summary>
    /// Sequence ID
    /// </summary>
    public partial class SI : HL7ValueNode
    {
    }
}
