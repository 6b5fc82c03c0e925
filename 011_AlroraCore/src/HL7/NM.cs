namespace Alrora.Core.HL7
{
    /// <summary>
    /// Numeric (may have implied decimal)
    /// </summary>
    public partial class NM : HL7ValueNode
    {
        /// <summary>
        /// Returns false when Value is not a number, and val is then 0. Parsing follows the current
        /// thread culture.
        /// </summary>
        public bool Get(out decimal val)
        {
            return decimal.TryParse(Value, out val);
        }

        /// <summary>
        /// Writes the number using the current thread culture, so the decimal separator depends on
        /// that setting.
        /// </summary>
        public void Set(decimal value)
        {
            this.Value = value.ToString();
        }

    }
}
