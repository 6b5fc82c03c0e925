/*
 * Wraps an HL7Parser and remembers each path lookup (its SeekResult and value) in a dictionary
 * keyed by HL7Path, so repeat queries for the same path skip the parser. Setting the message,
 * through the Message property or SetMessage, empties that dictionary before passing the new text
 * to the inner parser. The indexer and TryGet share the cache, while the whole-message path is
 * answered directly and never stored.
 */
using System.Collections.Generic;

namespace Alrora.Core.HL7
{
    /// <summary>
    /// Attempts to build upon existing performance optimizations of the base HL7Parser by
    /// optimizing repeat queries for the same segments, fields and such.
    /// </summary>
    public class CachingHL7Parser : IPathResolver
    {
        public string Message {
            get { return this._hl7Parser.Message; }
            set { this.SetMessage(value); }
        }

        private readonly Dictionary<HL7Path, LookedUpItem> _cache = new Dictionary<HL7Path, LookedUpItem>();
        private readonly HL7Parser _hl7Parser = new HL7Parser();

        public void SetMessage(string data) {
            // Without clearing, lookups would return values cached from the previous message.
            this._cache.Clear();
            this._hl7Parser.Message = data;
        }

        /// <summary>
        /// Retrieves the string value for an HL7 path.
        /// </summary>
        public string this[HL7Path path] {
            get {
                string value;
                // The SeekResult is discarded here, so a missing path and a found empty value both
                // come back as an empty string.
                TryGet(path, out value);
                return value;
            }
        }

        public SeekResult TryGet(HL7Path path, out string val)
        {
            // The whole-message path reads the current text directly and is never cached.
            if (path == HL7Path.MessagePath) {
                val = this._hl7Parser.Message;
                return SeekResult.Found;
            }

            LookedUpItem cachedItem;

            if (!this._cache.TryGetValue(path, out cachedItem))
            {
                string tempVal;
                var foundResult = this._hl7Parser.SeekValue(path, out tempVal);
                // A NotFound lookup with no value is stored as an empty string, so the indexer
                // gives "" rather than null. Other results keep whatever value the parser
                // returned, null included.
                if (tempVal == null && foundResult == SeekResult.NotFound) {
                    tempVal = string.Empty;
                }
                cachedItem = new LookedUpItem(foundResult, tempVal);
                // Misses are cached too, so a path that was not found is not searched again until
                // the message changes.
                this._cache.Add(path, cachedItem);
            }

            val = cachedItem.Value;
            return  cachedItem.SeekResult;
        }

        public class LookedUpItem
        {
            private SeekResult _seekResult;
            private string _value;

            public LookedUpItem(SeekResult result, string val) {
                SeekResult = result;
                Value = val;
            }

            public SeekResult SeekResult
            {
                get { return _seekResult; }
                private set { _seekResult = value; }
            }

            public string Value
            {
                get { return _value; }
                private set { _value = value; }
            }
        }


    }
}
