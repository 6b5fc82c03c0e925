namespace Alrora.Core.HL7
{
    /// <summary>
    /// Coded value for user-defined tables
    /// </summary>
    public partial class IS : HL7ValueNode
    {
        /// <summary>
        /// Returns false when Value is not a whole number that fits in an int. In that case val is
        /// 0.
        /// </summary>
        public bool Get(out int val)
        {
            return int.TryParse(Value, out val);
        }


        public void Set(int value)
        {
            this.Value = value.ToString();
        }

    }
}
