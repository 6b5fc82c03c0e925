/*
 * Offers several typed views of one node: six TX wrappers at positions 1 to 6 and CE, CWE, CF and
 * SN wrappers all at position 1, each created on first read with ParentNode set to this instance
 * and cached.
 */
namespace Alrora.Core.HL7
{
    public class VARIES : HL7Node
    {
        public VARIES() : base()
        {

        }

        #region Properties

        private TX _TX_01;

        public TX TX_01 { get { return _TX_01 ?? (_TX_01 = new TX { ParentNode = this, Field = 1 }); } }

        private TX _TX_02;

        public TX TX_02 { get { return _TX_02 ?? (_TX_02 = new TX { ParentNode = this, Field = 2 }); } }

        private TX _TX_03;

        public TX TX_03 { get { return _TX_03 ?? (_TX_03 = new TX { ParentNode = this, Field = 3 }); } }

        private TX _TX_04;

        public TX TX_04 { get { return _TX_04 ?? (_TX_04 = new TX { ParentNode = this, Field = 4 }); } }

        private TX _TX_05;

        public TX TX_05 { get { return _TX_05 ?? (_TX_05 = new TX { ParentNode = this, Field = 5 }); } }

        private TX _TX_06;

        public TX TX_06 { get { return _TX_06 ?? (_TX_06 = new TX { ParentNode = this, Field = 6 }); } }

        private CE _CE_01;

        /// <summary>
        /// CE_01, CWE_01, CF_01 and SN_01 share Field 1 with TX_01, so they address the same
        /// position and differ only in the wrapper type used to read it.
        /// </summary>
        public CE CE_01 { get { return _CE_01 ?? (_CE_01 = new CE { ParentNode = this, Field = 1 }); } }

        private CWE _CWE_01;

        public CWE CWE_01 { get { return _CWE_01 ?? (_CWE_01 = new CWE { ParentNode = this, Field = 1 }); } }

        private CF _CF_01;

        public CF CF_01 { get { return _CF_01 ?? (_CF_01 = new CF { ParentNode = this, Field = 1 }); } }

        private SN _SN_01;

        public SN SN_01 { get { return _SN_01 ?? (_SN_01 = new SN { ParentNode = this, Field = 1 }); } }

        #endregion
    }
}
