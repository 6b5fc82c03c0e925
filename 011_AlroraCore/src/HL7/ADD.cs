/*
 * Wraps the single field of an ADD segment as a lazily created, cached ST bound to field 1.
 */
namespace Alrora.Core.HL7
{
    public class ADD : BaseSegment
    {
        public ADD() : base("ADD")
        {
        }

        #region Properties

        private ST _AddendumContinuationPointer;

        public ST AddendumContinuationPointer_01 { get { return _AddendumContinuationPointer ?? (_AddendumContinuationPointer = new ST { Parent = Segment, Field = 1 }); } }

        #endregion
    }
}
