namespace Alrora.Core.HL7
{
    // The two-argument constructors the typed segments create their fields with:
    // new CWE(3, Segment) is the field at position 3 of that segment.
    public partial class CNE
    {
        public CNE()
        {
        }

        public CNE(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class CP
    {
        public CP()
        {
        }

        public CP(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class CWE
    {
        public CWE()
        {
        }

        public CWE(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class CX
    {
        public CX()
        {
        }

        public CX(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class DR
    {
        public DR()
        {
        }

        public DR(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class ED
    {
        public ED()
        {
        }

        public ED(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class EI
    {
        public EI()
        {
        }

        public EI(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class EIP
    {
        public EIP()
        {
        }

        public EIP(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class HD
    {
        public HD()
        {
        }

        public HD(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class IS
    {
        public IS()
        {
        }

        public IS(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class NM
    {
        public NM()
        {
        }

        public NM(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class PL
    {
        public PL()
        {
        }

        public PL(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class SI
    {
        public SI()
        {
        }

        public SI(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class ST
    {
        public ST()
        {
        }

        public ST(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class TQ
    {
        public TQ(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class XCN
    {
        public XCN(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class XON
    {
        public XON(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }

    public partial class XTN
    {
        public XTN(int position, HL7Segment segment)
            : base(position, segment)
        {
        }
    }
}
