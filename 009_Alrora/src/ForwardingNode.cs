/*
 * Wraps another TypeDescriptor and reads Name, DisplayName and Owner from it, so a derived node
 * takes on the wrapped descriptor's identity.
 */
using System;

internal abstract class ForwardingNode : TypeDescriptor
{
    public TypeDescriptor Wrapped
    {
        get
        {
            return this.wrapped;
        }
    }

    /// <summary>
    /// Name reads through to the wrapped descriptor, so the empty string passed to the base is not
    /// what Name returns.
    /// </summary>
    internal ForwardingNode(TypeDescriptor wrapped) : base(string.Empty)
    {
        this.wrapped = wrapped;
    }

    public override string Name
    {
        get
        {
            return this.wrapped.Name;
        }
        set
        {
            // Renaming is refused because the name belongs to the wrapped descriptor.
            throw new NotSupportedException();
        }
    }

    public override string DisplayName
    {
        get
        {
            return this.wrapped.DisplayName;
        }
    }

    public override TextHolder Owner
    {
        get
        {
            return this.wrapped.Owner;
        }
        set
        {
            // The assignment changes the wrapped descriptor itself.
            this.wrapped.Owner = value;
        }
    }

    private TypeDescriptor wrapped;
}
