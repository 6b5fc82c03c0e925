namespace Alrora.Core.HL7
{
    /// <summary>
    /// A location in a message, given to events and errors; its text form is ToString.
    /// </summary>
    public interface IPath
    {
    }
}
