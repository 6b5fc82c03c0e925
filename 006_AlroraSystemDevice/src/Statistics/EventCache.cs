/*
 * Holds four separate lists of EventHistory records, one per severity property. Each getter
 * creates its backing list on first read and then keeps returning that same instance, so callers
 * add to the returned list directly and never receive null.
 */
using System.Collections.Generic;
using Alrora.Share.Entity;

namespace Alrora.SystemDevice.Statistics
{
    public class EventCache
    {
        public List<EventHistory> Fatal
        {
            get
            {
                if (_fatal == null)
                    _fatal = new List<EventHistory>();
                return _fatal;
            }
        }
        public List<EventHistory> Error
        {
            get
            {
                if (_error == null)
                    _error = new List<EventHistory>();
                return _error;
            }
        }
        public List<EventHistory> Warning
        {
            get
            {
                if (_warning == null)
                    _warning = new List<EventHistory>();
                return _warning;
            }
        }
        public List<EventHistory> Info
        {
            get
            {
                if (_info == null)
                    _info = new List<EventHistory>();
                return _info;
            }
        }

        /// <summary>
        /// Each field stays null until its matching property is first read.
        /// </summary>
        List<EventHistory> _fatal, _error, _warning, _info;
    }
}
