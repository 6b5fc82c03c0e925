/*
 * Base for type descriptions that forward their name, qualified name and assembly to a wrapped
 * inner type.
 */
using System;

internal abstract class DelegatingType : TypeInfo
{
    private TypeInfo m_Inner;

    public TypeInfo Inner
    {
        get { return m_Inner; }
    }

    internal DelegatingType(TypeInfo inner) : base(string.Empty)
    {
        m_Inner = inner;
    }

    public override string Name
    {
        get { return m_Inner.Name; }
        // Names come only from the inner type, so renaming through a wrapper is refused.
        set { throw new NotSupportedException(); }
    }

    public override string AssemblyQualifiedName
    {
        get { return m_Inner.AssemblyQualifiedName; }
    }

    public override AssemblyInfo Assembly
    {
        get { return m_Inner.Assembly; }
        // Writes through to the inner type, so every wrapper of it sees the change.
        set { m_Inner.Assembly = value; }
    }
}
