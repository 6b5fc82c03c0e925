namespace Alrora.Device
{
    /// <summary>A breakpoint of a code file, as handed to the debugger (1-based line and column).</summary>
    public class Breakpoint
    {
        public int Line { get; set; }
        public int Col { get; set; }
        public string Filename { get; set; }
    }
}
