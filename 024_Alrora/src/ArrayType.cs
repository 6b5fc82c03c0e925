/*
 * Describes an array type by wrapping its element type and adding a rank. The name is the element
 * name plus a bracket suffix with rank minus one commas, and the assembly is taken from the
 * element.
 */
using System;
using System.Text;

internal sealed class ArrayType : DelegatingType
{
    private int m_Rank;

    public int Rank
    {
        get { return m_Rank; }
    }

    public ArrayType(TypeInfo elementType, int rank) : base(elementType)
    {
        m_Rank = rank;
    }

    public override TypeKind Kind
    {
        get { return TypeKind.Array; }
    }

    public override string Name
    {
        get
        {
            return base.Name + FormatRank();
        }
    }

    public override string AssemblyQualifiedName
    {
        get
        {
            return base.Name + FormatRank() + ", " + Assembly.FullName;
        }
    }

    private string FormatRank()
    {
        StringBuilder s = new StringBuilder();

        s.Append("[");
        // Only a comma is added per step, so rank 1 gives "[]", rank 3 gives "[,,]", and rank 0
        // also gives "[]".
        for (int i = 0; i < m_Rank; i++)
        {
            if (i < m_Rank - 1)
            {
                s.Append(",");
            }
        }
        s.Append("]");
        return s.ToString();
    }
}
