using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// String
    /// </summary>
    public partial class ST : HL7ValueNode
    {
    }
}
