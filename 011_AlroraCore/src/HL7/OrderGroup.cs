/*
 * Groups one ORC segment with its OBR and OBX segments; both lists are exposed for changes, while
 * ORC is settable only inside the assembly.
 */
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
    public class OrderGroup
    {
        private readonly List<OBR> _obrList = new List<OBR>(5);
        private readonly List<OBX> _obxList = new List<OBX>(20);

        public IList<OBR> OBRs => _obrList;
        public IList<OBX> OBXs => _obxList;

        private ORC orc;
        public ORC ORC
        {
            get { return orc; }
            internal set { orc = value; }
        }
    }
}
