/// <summary>
/// Field entry that holds a flag set plus operand, argument and target descriptors; IsEnabled and
/// IsVisible each read or change one bit of flags and leave the other bits as they are.
/// </summary>
internal class OptionNode : FieldEntry
{
    public bool IsEnabled
    {
        get
        {
            return (this.flags & (ReturnKind)1) == (ReturnKind)1;
        }
        set
        {
            if (value)
            {
                this.flags |= (ReturnKind)1;
            }
            else
            {
                // -2 has every bit set except bit 0, so the AND clears only the enabled bit; for
                // example, flags 3 becomes 2.
                this.flags &= (ReturnKind)(-2);
            }
        }
    }

    public bool IsVisible
    {
        get
        {
            return (this.flags & (ReturnKind)2) == (ReturnKind)2;
        }
        set
        {
            if (value)
            {
                this.flags |= (ReturnKind)2;
            }
            else
            {
                // -3 clears only bit 1; for example, flags 3 becomes 1.
                this.flags &= (ReturnKind)(-3);
            }
        }
    }

    public OptionNode(string name) : base(name)
    {
    }

    /// <summary>
    /// Public, so callers can also change bits directly without using the properties.
    /// </summary>
    public ReturnKind flags;

    public TypeDescriptor[] operands;

    public TypeDescriptor[] arguments;

    public TypeDescriptor target;
}
