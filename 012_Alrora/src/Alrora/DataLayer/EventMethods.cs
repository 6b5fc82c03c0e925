using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Alrora.Core;
using Alrora.Share;
using Alrora.Share.Entity;
using Microsoft.Data.Extensions;

namespace Alrora.DataLayer
{
    /// <summary>
    /// Data access for EventHistory: paged queries, id-range summaries, counts and purges.
    /// </summary>
    public static class EventMethods
    {
        #region Fields/Properties
        static readonly Materializer<EventHistory> m_EventSummaryMaterializer;
        static readonly Materializer<EventHistory> m_EventHistoryMaterializer;

        /// <summary>
        /// Both shapers read the event columns by name; the summary one also reads eventCount.
        /// </summary>
        static EventMethods()
        {
            // Both shapers are built once and shared by every call.
            m_EventHistoryMaterializer = Materializer.CreateMaterializer(ReadEventHistory);
            m_EventSummaryMaterializer = Materializer.CreateMaterializer(r =>
            {
                EventHistory e = ReadEventHistory(r);
                // eventCount exists only in the grouped summary query; the plain history shaper
                // must not read it.
                e.EventCount = r.GetInt32(r.GetOrdinal("eventCount"));
                return e;
            });
        }

        /// <summary>
        /// The nullable GUIDs and Event use "as", so a DBNull becomes null. The int and date
        /// columns must be non-null or the typed getters fail.
        /// </summary>
        private static EventHistory ReadEventHistory(System.Data.IDataRecord r)
        {
            return new EventHistory
            {
                EventHistoryId = r.GetInt32(r.GetOrdinal("EventHistoryId")),
                ApplicationServerKey = r["ApplicationServerKey"] as Guid?,
                ChannelKey = r["ChannelKey"] as Guid?,
                DeviceKey = r["DeviceKey"] as Guid?,
                EventId = r.GetInt32(r.GetOrdinal("EventId")),
                EventSeverityId = r.GetInt32(r.GetOrdinal("EventSeverityId")),
                Event = r["Event"] as string,
                CreatedDateTime = r.GetDateTime(r.GetOrdinal("CreatedDateTime"))
            };
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Query the Events table and return records matching the given keys.
        /// </summary>
        public static EventQueryResponse QueryEvents(EventQueryRequest request)
        {
            EventQueryResponse resp = new EventQueryResponse();
            using (var db = new AlroraContext())
            {
                db.ObjectContext.CommandTimeout = 120;
                // With isPurgeRequest false, BuildCommand always yields a SELECT ordered newest
                // first.
                resp.Events = m_EventHistoryMaterializer.Materialize(BuildCommand(db, request, false)).ToList();
            }
            // Rows come newest first, so the last row is the oldest returned. Passing its id back
            // as PagingId fetches rows with smaller ids.
            if (resp.Events.Count > 0)
                resp.PagingId = resp.Events.Last().EventHistoryId;
            return resp;
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Build a DbCommand to query the Events table.
        /// </summary>
        private static DbCommand BuildCommand(AlroraContext dbContext, EventQueryRequest request, bool isPurgeRequest)
        {
            StringBuilder cmd = new StringBuilder(2000);

            /* 
             * tracks whether the request carries no filter at all; an unfiltered purge
             * truncates the table instead of deleting row by row.
             */
            bool ommitLoggingGenericQuery = true;

            // A purge uses the same filters as a query, giving "DELETE e from EventHistory as e
            // ... where ...".
            if (isPurgeRequest)
                cmd.Append("DELETE e ");
            else
            {
                // A select is never treated as unfiltered.
                ommitLoggingGenericQuery = false;
                if (request.OmitEventData)
                    cmd.AppendFormat("SELECT TOP({0}) e.EventHistoryId, e.ApplicationServerKey, e.ChannelKey, e.DeviceKey, e.EventId, e.EventSeverityId, NULL as Event, e.CreatedDateTime", request.Count);
                else
                    cmd.AppendFormat("SELECT TOP({0}) e.EventHistoryId, e.ApplicationServerKey, e.ChannelKey, e.DeviceKey, e.EventId, e.EventSeverityId, e.Event, e.CreatedDateTime", request.Count);
            }
            cmd.Append(" from EventHistory as e WITH(NOLOCK)");    // forward only read, we can view data in flight, increases throughput for large events

            // "1=1" lets every filter start with " AND", whichever filter comes first.
            cmd.Append(" where 1=1 ");
            var comm = dbContext.Database.Connection.CreateCommand();

            if (request.ApplicationServerKey.HasValue)
            {
                ommitLoggingGenericQuery = false;
                cmd.Append(" AND e.ApplicationServerKey = @applicationServerKey");
                AddParameter(comm, "applicationServerKey", request.ApplicationServerKey.Value);
            }
            // The device filter takes precedence: a channel key is ignored when a device key is
            // set.
            if (request.DeviceKey.HasValue)
            {
                ommitLoggingGenericQuery = false;
                cmd.Append(" AND e.DeviceKey = @deviceKey");
                AddParameter(comm, "deviceKey", request.DeviceKey.Value);
            }
            else if (request.ChannelKey.HasValue)
            {
                ommitLoggingGenericQuery = false;
                cmd.Append(" AND e.ChannelKey = @channelKey");
                AddParameter(comm, "channelKey", request.ChannelKey.Value);
            }

            if (request.EventId.HasValue)
            {
                ommitLoggingGenericQuery = false;
                cmd.Append(" AND e.EventId = @eventId");
                AddParameter(comm, "eventId", request.EventId.Value);
            }

            if (request.StartRange.HasValue)
            {
                ommitLoggingGenericQuery = false;
                cmd.Append(" AND e.CreatedDateTime >= @startRange");
                AddParameter(comm, "startRange", request.StartRange.Value);
            }

            if (request.EndRange.HasValue)
            {
                ommitLoggingGenericQuery = false;
                cmd.Append(" AND e.CreatedDateTime <= @endRange");
                AddParameter(comm, "endRange", request.EndRange.Value);
            }

            if (request.OlderThanDays.HasValue)
            {
                // Zero adds no filter, so it neither narrows a query nor counts as a filter for a
                // purge.
                if(request.OlderThanDays.Value != 0)
                {
                    ommitLoggingGenericQuery = false;

                    // note that this query cannot support matching index param sniffing
                    cmd.Append(" AND e.CreatedDateTime <=  DATEADD(day, @olderThanDays, SYSUTCDATETIME())");
                    // The sign is forced negative so DATEADD always goes back in time: 30 and -30
                    // both mean rows at least 30 days old.
                    AddParameter(comm, "olderThanDays", -Math.Abs(request.OlderThanDays.Value));
                }
            }

            if (request.Severity.HasValue)
            {
                ommitLoggingGenericQuery = false;
                // Severity is a minimum, so higher severities match too.
                cmd.Append(" AND e.EventSeverityId >= @severity");
                AddParameter(comm, "severity", request.Severity.Value);
            }
            
            // A zero or negative PagingId means the first page.
            if (request.PagingId.HasValue && request.PagingId.Value > 0)
            {
                ommitLoggingGenericQuery = false;
                cmd.Append(" AND e.EventHistoryId < @eventHistoryId");
                AddParameter(comm, "eventHistoryId", request.PagingId.Value);
            }
            
            if (String.IsNullOrWhiteSpace(request.Event) == false)
            {
                ommitLoggingGenericQuery = false;
                StringBuilder userSearch = new StringBuilder();
                userSearch.Append(request.Event);
               
                // escape the LIKE wildcard characters
                userSearch.Replace("[", "[[]")  // open square bracket; a closing bracket on its own is literal
                    .Replace("%", "[%]")        // percent
                    .Replace("_", "[_]");       // underscore

                // format the search condition with wildcards around front and back of string
                userSearch.Insert(0, '%');
                // Example: "50%_[x" becomes "%50[%][_][[]x%". "[" is escaped first so brackets
                // added by the later replacements are not escaped again.
                userSearch.Append('%');

                cmd.Append(" AND e.Event LIKE @search");
                AddParameter(comm, "search", userSearch.ToString());
            }

            //we only sort queries that's not meant to be purged.
            if (isPurgeRequest == false)
                cmd.Append(" order by e.CreatedDateTime DESC");
            else if (ommitLoggingGenericQuery)
            {
                //unfiltered purge: clear the whole table.
                cmd.Clear();
                cmd.Append("TRUNCATE TABLE EventHistory"); //a truncate is a quick and clean delete that is minimally logged
            }
            comm.CommandText = cmd.ToString();

            return comm;
        }


        /// <summary>
        /// Gets the event history count starting at lastEventId up to the current maximum event id.
        /// </summary>
        public static int GetEventHistoryCount(ref int lastEventId, EventSeverity eventSeverity, string condition)
        {
            using (var db = new AlroraContext())
            {
                // The maximum is read before counting and caps the range, so rows inserted
                // afterwards fall into the next call. An empty table gives 0.
                int maxEventId = db.Database.SqlQuery<int>("select top 1 EventHistoryId from EventHistory WITH(NOLOCK) order by EventHistoryId desc").FirstOrDefault();
                // Events on channels with flag bit 0x01 set are excluded; events with no matching
                // channel are kept. condition is appended directly to the WHERE clause, so it must
                // be empty or start with " AND".
                int count = db.Database.SqlQuery<int>("select count(*) from EventHistory e WITH(NOLOCK) LEFT JOIN Channel c WITH(NOLOCK) on c.ChannelKey = e.ChannelKey where e.EventHistoryId > {0} AND e.EventHistoryId <= {1} and e.EventSeverityId >= {2} AND (c.Flags is null OR c.Flags & 0x01 != 0x01)" + condition, lastEventId, maxEventId, (int)eventSeverity).FirstOrDefault();
                // The caller's cursor moves to the maximum seen, so the next call starts after it.
                lastEventId = maxEventId;
                return count;
            }
        }


        /// <summary>
        /// Gets the count of errors within the specified hour range.
        /// </summary>
        public static int ErrorCount(int pastHours)
        {
            using (var db = new AlroraContext())
            {
                // Math.Abs lets either sign count back from now.
                DateTime fromDate = DateTime.UtcNow.AddHours(-Math.Abs(pastHours));
                return db.EventHistories.Count(e => e.EventSeverityId >= (int)EventSeverity.Error && e.CreatedDateTime >= fromDate);
            }
        }


        /// <summary>
        /// Gets a summary of event history between the given event ids, grouped by event id and application server, with the count of each group.
        /// </summary>
        public static List<EventHistory> GetEventHistorySummary(int eventHistoryStartId, int eventHistoryEndId, EventSeverity eventSeverity, int count, string condition)
        {
            using (var db = new AlroraContext())
            {
                var comm = db.Database.Connection.CreateCommand();
                // Groups by EventId and server, keeping the newest row id and the count for each
                // group. The text is cut to 1024 characters, and condition joins the inner WHERE,
                // where the alias c is available.
                comm.CommandText = "select TOP(@count) eventCount, e.EventHistoryId, e.ApplicationServerKey, e.ChannelKey, e.DeviceKey, e.EventId, e.EventSeverityId, LEFT(e.Event,1024) as Event, e.CreatedDateTime FROM( select MAX(EventHistoryId) as EventHistoryId,  ApplicationServerKey, EventId, COUNT(*) as eventCount from EventHistory ev WITH(NOLOCK) LEFT JOIN Channel c WITH(NOLOCK) on c.ChannelKey = ev.ChannelKey\n where EventHistoryId > @eventHistoryStartId AND EventHistoryId <= @eventHistoryEndId AND EventSeverityId >= @eventSeverity AND (c.Flags is null OR c.Flags & 0x01 != 0x01)\n" 
                    + condition + " group by EventId, ApplicationServerKey) as l join EventHistory e on e.EventHistoryId = l.EventHistoryId order by e.EventHistoryId desc, e.EventSeverityId desc";

                AddParameter(comm, "count", count);
                AddParameter(comm, "eventHistoryStartId", eventHistoryStartId);
                AddParameter(comm, "eventHistoryEndId", eventHistoryEndId);
                AddParameter(comm, "eventSeverity", (int)eventSeverity);

                return m_EventSummaryMaterializer.Materialize(comm).ToList();
            }
        }


        /// <summary>
        /// Gets event history between the given event ids.
        /// </summary>   
        public static List<EventHistory> GetEventHistory(int eventHistoryStartId, int eventHistoryEndId, EventSeverity eventSeverity, int count, string condition)
        {
            using (var db = new AlroraContext())
            {
                var comm = db.Database.Connection.CreateCommand();
                // This query has no Channel join, so condition cannot refer to c. The text is cut
                // to 2048 characters.
                comm.CommandText = "select TOP(@count) e.EventHistoryId, e.ApplicationServerKey, e.ChannelKey, e.DeviceKey, e.EventId, e.EventSeverityId, LEFT(e.Event,2048) as Event, e.CreatedDateTime from EventHistory e WITH(NOLOCK) where e.EventHistoryId > @eventHistoryStartId AND e.EventHistoryId <= @eventHistoryEndId  AND e.EventSeverityId >= @eventSeverity" + condition + " order by e.EventHistoryId desc, e.EventSeverityId desc";

                AddParameter(comm, "count", count);
                AddParameter(comm, "eventHistoryStartId", eventHistoryStartId);
                AddParameter(comm, "eventHistoryEndId", eventHistoryEndId);
                AddParameter(comm, "eventSeverity", (int)eventSeverity);

                return m_EventHistoryMaterializer.Materialize(comm).ToList();
            }
        }

        /// <summary>
        /// Add a new DBParameter.
        /// </summary>
        private static void AddParameter(this DbCommand command, string name, object value)
        {
            DbParameter newParam = command.CreateParameter();
            newParam.ParameterName = name;
            newParam.Value = value;
            command.Parameters.Add(newParam);
        }


        /// <summary>
        /// Access the Event History Text for the given id.
        /// </summary>
        public static string GetEventHistoryData(Int32 eventHistoryId)
        {
            using (var db = new AlroraContext())
                return db.EventHistories.Where(e => e.EventHistoryId == eventHistoryId).Select(e => e.Event).FirstOrDefault();
        }


        /// <summary>
        /// Deletes the events matching the request criteria in a single command.
        /// </summary>
        public static void ClearEvents(EventQueryRequest request)
        {
            using (var db = new AlroraContext())
            {
                var comm = BuildCommand(db, request, true);

                // This could be a long operation with no progress reporting, so for now, do it as a single command and wait an hour.
                comm.CommandTimeout = 60 * 60;
                // The command comes from the context's connection, which is not open yet, so it is
                // opened here before executing.
                comm.Connection.Open();
                comm.ExecuteNonQuery();

                // if you're deleting all the events for this alarm, clear the last error column.
                if (request.OlderThanDays == 0)
                    ChannelMethods.Instance.ClearLastError(db, request.ChannelKey);
            }
                
        }
        #endregion
    }
}
