using Alrora.Share;

namespace Alrora.Device
{
    /// <summary>One match of a text search through the code files of a custom code device.</summary>
    public class SearchResult
    {
        public string CodeFileName { get; set; }

        public string Context { get; set; }

        /// <summary>1-based line of the match.</summary>
        public int Line { get; set; }

        /// <summary>0-based column of the match.</summary>
        public int Col { get; set; }

        public CodeFile CodeFile { get; set; }

        public string SearchText { get; set; }
    }
}
