/*
 * Generic delegate taking a key and value, plus an enum saying whether an option takes no,
 * optional or required value.
 */
namespace Alrora.Share.Options
{
    public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);

    public enum OptionValueType
    {
        None = 0,
        Optional = 1,
        Required = 2
    }
}
