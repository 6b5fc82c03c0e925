using System;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// String
    /// </summary>
    public class ST : HL7ValueNode
    {
    }
}
