using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Appccelerate.EventBroker;
using Appccelerate.EventBroker.Exceptions;
using Appccelerate.EventBroker.Extensions;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.Share.Broker
{
    /// <summary>
    /// Distributes event broker events to other brokers through the DistributedEvent table.
    /// </summary>
    public class SqlServerEventBrokerManagerExtension : EventBrokerExtensionBase, IDistributedEventBrokerManager, IDisposable, IStartable
    {
        /// <summary>
        /// Proxy object since "Type" is not serializable
        /// </summary>
        private class RemoteEvent
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="RemoteEvent"/> class.
            /// </summary>
            /// <param name="topic">The topic.</param>
            /// <param name="e">The e.</param>
            public RemoteEvent(string topic, EventArgs e)
            {
                // Holds the args unserialized; serialization and the insert happen later on the
                // consumer thread, so the publishing thread only pays for a queue add.
                Topic = topic;
                Event = e;
            }

            private EventArgs mEvent;

            private EventArgs Event
            {
                get { return mEvent; }
                set { mEvent = value; }
            }

            private string mTopic;

            /// <summary>
            /// Gets the topic.
            /// </summary>
            /// <value>The topic.</value>
            public string Topic
            {
                get { return mTopic; }
                private set { mTopic = value; }
            }

            /// <summary>
            /// Gets the serialized event.
            /// </summary>
            /// <returns></returns>
            public string GetSerializedEvent(out string eventType)
            {
                // The lambda passed to GetOrAdd() builds the "FullName, AssemblyName" type string.
                // GetOrAdd() looks in its own dictionary / cache to see if the key already exists,
                // and if not, it will invoke the lambda delegate.

                Type serializedEventType = Event.GetType();
                // The string is FullName plus the assembly's simple name with no version, culture
                // or key, so Type.GetType on the reading instance resolves it against whatever
                // assembly it has loaded. Example: type Foo.Bar in assembly Foo gives "Foo.Bar,
                // Foo". Under contention GetOrAdd may run the factory more than once, which only
                // recomputes the same string.
                eventType = EventTypeCache.GetOrAdd(serializedEventType, t =>
                {
                    AssemblyName assemblyName = serializedEventType.Assembly.GetName();
                    return string.Format("{0}, {1}", serializedEventType.FullName, assemblyName.Name);
                });

                return Serialization.Serialize(Event, false);
            }
        }

        /// <summary>
        /// Cache of the serialized type names of the distributed events
        /// </summary>
        static readonly ConcurrentDictionary<Type, string> EventTypeCache = new ConcurrentDictionary<Type, string>();

        /// <summary>
        /// Logger for the class
        /// </summary>
        private static readonly ILogger Log = LogManager.GetLogger("SqlServerEventBrokerManagerExtension");

        /// <summary>
        /// Value passed to the broker when firing the events received from the database
        /// </summary>
        private const Appccelerate.EventBroker.HandlerRestriction FireHandlerRestriction = (Appccelerate.EventBroker.HandlerRestriction)(-1);

        /// <summary>
        /// connection string for communicating with the DB
        /// </summary>
        private string mNotificationConnectionString;

        /// <summary>
        /// Flag when the manager has been started
        /// </summary>
        private bool mStarted;

        /// <summary>
        /// SqlDependency object handling the Database event notification queue
        /// </summary>
        private SqlDependency mSqlDependency;

        /// <summary>
        /// Sql connection. 
        /// </summary>
        private SqlConnection mSqlConnection;

        /// <summary>
        /// Thread used for the BlockingCollection
        /// </summary>
        private Thread mConsumeBlockingCollectionThread;

        /// <summary>
        /// The notification error
        /// </summary>
        private EventHandler<EventArgs> mNotificationError;

        /// <summary>
        /// Timer checking that notifications are still received
        /// </summary>
        private readonly Timer mReconnectTimer;

        /// <summary>
        /// Occurs whenever a notification error occurs. Notification errors
        /// can be caused by dispatcher exceptions. The exception will also
        /// be passed to this event handler.
        /// </summary>
        public event EventHandler<EventArgs> NotificationError
        {
            add { mNotificationError += value; }
            remove { mNotificationError -= value; }
        }

        /// <summary>
        /// Key of the last event found in the database
        /// </summary>
        private long mLargestKey = -1;

        /// <summary>
        /// Unique instance ID (shared by all references)
        /// </summary>
        private readonly Guid mInstanceId = Guid.NewGuid();

        /// <summary>
        /// name of the client machine environment
        /// </summary>
        private readonly string mMachineName = Environment.MachineName.Truncate(50);

        /// <summary>
        /// Queues all publish events in a queue and dequeues them in the background, batching fire events.
        /// </summary>
        private readonly BlockingCollection<RemoteEvent> mBlockingCollection = new BlockingCollection<RemoteEvent>();

        /// <summary>
        /// SqlCommand used when processing the waiting events for the first time
        /// </summary>
        private readonly SqlCommand mMostRecentRevisionSqlCommand = new SqlCommand();

        /// <summary>
        /// SqlCommand used for registering a distributed event
        /// </summary>
        private readonly SqlCommand mRegisterDistributedEventSqlCommand = new SqlCommand();

        /// <summary>
        /// Time since the last response from the database
        /// </summary>
        private readonly Stopwatch TResponseTimer = new Stopwatch();

        /// <summary>
        /// The hosted broker.
        /// </summary>
        private DistributedEventBroker mHostedBroker;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerEventBrokerManagerExtension"/> class.
        /// </summary>
        /// <param name="brokerChannelName">Name of the broker channel.</param>
        public SqlServerEventBrokerManagerExtension(string brokerChannelName)
        {
            mMostRecentRevisionSqlCommand.CommandText = @"SELECT sk, BrokerInstanceKey, EventTopicUri, EventType, EventPayload FROM dbo.DistributedEvent WHERE sk > @sk AND BrokerChannelName = @BrokerChannelName";
            mMostRecentRevisionSqlCommand.CommandType = CommandType.Text;
            // Parameters are created once here. PublishEvents and RegisterDistributedEvent only
            // overwrite their values, so both commands must stay on the single consumer thread.
            mMostRecentRevisionSqlCommand.Parameters.Add("@sk", SqlDbType.BigInt).Value = 0;
            mMostRecentRevisionSqlCommand.Parameters.Add("@BrokerChannelName", SqlDbType.VarChar, 50).Value =
                brokerChannelName;

            mRegisterDistributedEventSqlCommand.CommandText = "dbo.insDistributedEvent";
            mRegisterDistributedEventSqlCommand.CommandType = CommandType.StoredProcedure;
            // Machine name, channel and instance id stay fixed for the life of this instance. The
            // machine name was already cut to 50 characters to match the VarChar(50).
            mRegisterDistributedEventSqlCommand.Parameters.Add("@SourceMachineName", SqlDbType.VarChar, 50).Value =
                mMachineName;
            mRegisterDistributedEventSqlCommand.Parameters.Add("@BrokerChannelName", SqlDbType.VarChar, 50).Value =
                brokerChannelName;
            mRegisterDistributedEventSqlCommand.Parameters.Add("@BrokerInstanceKey", SqlDbType.UniqueIdentifier).Value =
                mInstanceId;
            // Empty placeholders that RegisterDistributedEvent overwrites for every event. Size -1
            // declares the payload as varchar(max).
            mRegisterDistributedEventSqlCommand.Parameters.Add("@EventTopicUri", SqlDbType.VarChar, 255).Value = "";
            mRegisterDistributedEventSqlCommand.Parameters.Add("@EventType", SqlDbType.VarChar, 255).Value = "";
            mRegisterDistributedEventSqlCommand.Parameters.Add("@EventPayload", SqlDbType.VarChar, -1).Value = "";

            // Created with no due time or period, so the watchdog does not run until Start calls
            // Change. The timer itself is passed as the unused state argument.
            mReconnectTimer = new Timer(ReconnectSqlServer);
        }

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        /// <value>
        /// The connection string.
        /// </value>
        public string ConnectionString { get; private set; }

        /// <summary>
        /// Is fired when an event is published by one entity.
        /// </summary>
        /// <param name="eventTopic">The event topic info.</param>
        /// <param name="publication">The publication.</param>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public override void FiredEvent(IEventTopicInfo eventTopic, IPublication publication, object sender, EventArgs e)
        {
            base.FiredEvent(eventTopic, publication, sender, e);

            // Events this extension replays from the table also arrive here, with this extension
            // as sender. Skipping them keeps replayed events from being written back to the table
            // and bouncing between instances.
            if (Equals(sender))
            {
                return; // stop eventBroker from dispatching the event back upon itself.
            }

            // Events published before Start or after Stop are dropped, not buffered.
            if (!mStarted)
            {
                return;
            }

            // Only queues the event, so publishers never wait on SQL Server.
            mBlockingCollection.Add(new RemoteEvent(eventTopic.Uri, e));
        }

        /// <summary>
        /// Called by the broker when a registered subscriber throws an exception.
        /// </summary>
        /// <param name="eventTopic">The event topic info.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="context">The context.</param>
        public override void SubscriberExceptionOccurred(IEventTopicInfo eventTopic, Exception exception, ExceptionHandlingContext context)
        {
            Log.ErrorFormat(5584, "Subscriber exception occurred processing event '{0}'. {1}", eventTopic.Uri, exception);
            // Marked handled so the broker goes on; the exception is only logged here.
            context.SetHandled();
        }

        /// <summary>
        /// Gets or sets the hosted broker.
        /// </summary>
        /// <value>
        /// The hosted broker.
        /// </value>
        protected DistributedEventBroker HostedEventBroker
        {
            get { return mHostedBroker; }
            private set { mHostedBroker = value; }
        }

        /// <summary>
        /// Registers Extension to listen to other broker's events.
        /// </summary>
        /// <param name="broker">The broker.</param>
        /// <param name="connectionString">The connection string.</param>
        public void Register(DistributedEventBroker broker, string connectionString)
        {
            // A non-null ConnectionString marks the extension as registered. Later calls change
            // neither the connection string nor the broker and do not add the extension twice.
            if (ConnectionString != null)
            {
                return; //already registered.
            }

            ConnectionString = connectionString;
            HostedEventBroker = broker;

            broker.EventBroker.AddExtension(this);
        }

        /// <summary>
        /// The broker is considered started when the connection has been created.
        /// </summary>
        public void Start()
        {
            // Must be set before the null marker is queued, otherwise PublishEvents returns at
            // once and no subscription is made.
            mStarted = true;

            // Seed the collection so the consumer connects and processes the waiting events on start.
            mBlockingCollection.Add(null);
            // The watchdog checks every 60 s but acts only after 120000 ms without a database
            // response, so a silent connection is rebuilt after roughly 120 to 180 s.
            mReconnectTimer.Change(60000, 60000);

            // Create new thread for waiting each event that comes in.
            mConsumeBlockingCollectionThread = new Thread(BlockingCollectionThreadStart) { IsBackground = true, Name = "TALSAVEX Broker GetRemoteEvents Thread" };
            // A background thread does not keep the process alive if Stop is never called.
            mConsumeBlockingCollectionThread.Start();
        }

        /// <summary>
        /// Stops the Sql Service Broker listener and sets the broker to null.
        /// </summary>
        public void Stop()
        {
            // Order matters. The timer is disabled first so the watchdog cannot queue a marker.
            // mStarted is cleared before CompleteAdding so ReconnectSqlServer takes its Reset
            // branch, because adding to a completed BlockingCollection throws
            // InvalidOperationException.
            mReconnectTimer.Change(-1, -1);
            mStarted = false;
            // The consumer still drains what is already queued: pending events are written, and
            // null markers return at once from PublishEvents.
            mBlockingCollection.CompleteAdding();
            ReconnectSqlServer();
        }

        /// <summary>
        /// Runs only on the consumer thread and shares mSqlConnection and the prepared command with
        /// PublishEvents on that same thread. A failed insert is logged and the event is dropped,
        /// not retried.
        /// </summary>
        private void RegisterDistributedEvent(RemoteEvent remoteEvent)
        {
            try
            {
                if (mSqlConnection == null)
                {
                    mSqlConnection = new SqlConnection(ConnectionString);
                }

                if (mSqlConnection.State != ConnectionState.Open)
                {
                    mSqlConnection.Open();
                }

                mRegisterDistributedEventSqlCommand.Connection = mSqlConnection;

                string eventType;
                mRegisterDistributedEventSqlCommand.Parameters["@EventPayload"].Value = remoteEvent.GetSerializedEvent(out eventType);
                mRegisterDistributedEventSqlCommand.Parameters["@EventType"].Value = eventType;
                mRegisterDistributedEventSqlCommand.Parameters["@EventTopicUri"].Value = remoteEvent.Topic;

                mRegisterDistributedEventSqlCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.ErrorFormat(5586, "Unable to register distributed event '{0}'. {1}", remoteEvent.Topic, e.GetExceptionChain());
            }
        }

        /// <summary>
        /// Reestablishes the connection to distributed service broker.
        /// Called on startup, when an event notification error occurred, or
        /// when the queue receiver was restarted.
        /// </summary>
        public void PublishEvents()
        {
            try
            {
                if (!mStarted)
                {
                    return;
                }

                // Restarted at entry and again after the read so the watchdog sees activity. The
                // lock is shared with the timer callback and the notification thread.
                lock (TResponseTimer)
                {
                    TResponseTimer.Restart();
                }

                // A null value means the listener is not running, either on the first call or
                // after ReconnectSqlServer cleared it, so SqlDependency.Start is called again.
                if (mNotificationConnectionString == null)
                {
                    mNotificationConnectionString = ConnectionString;
                    SqlDependency.Start(mNotificationConnectionString);
                }

                // If this is the first time the EventReveive is being created and a connection to the database has not been established: create one 
                if (mSqlConnection == null)
                {
                    mSqlConnection = new SqlConnection(mNotificationConnectionString);
                }

                if (mSqlConnection.State != ConnectionState.Open)
                {
                    mSqlConnection.Open();
                }

                // Start from the most recent event on the first connection
                if (mLargestKey == -1)
                {
                    // mLargestKey is -1 only before the first successful read. Seeding it from
                    // MAX(sk) skips rows written before this instance started, and an empty table
                    // yields 0.
                    mLargestKey = GetMostRecentRevision(mSqlConnection);
                }

                mMostRecentRevisionSqlCommand.Connection = mSqlConnection;
                // A command still carrying the previous notification request cannot be bound to a
                // new SqlDependency, so it is cleared first.
                mMostRecentRevisionSqlCommand.Notification = null;
                mMostRecentRevisionSqlCommand.Parameters["@sk"].Value = mLargestKey;

                if (mSqlDependency != null)
                {
                    // The old dependency is detached so a late notification from it does not
                    // trigger another read.
                    mSqlDependency.OnChange -= DependencyOnChange;
                }

                // SqlDependency notifications fire once, so each pass creates a new one. It is
                // registered with the server by the ExecuteReader below and must be created before
                // it.
                mSqlDependency = new SqlDependency(mMostRecentRevisionSqlCommand);
                mSqlDependency.OnChange += DependencyOnChange;

                using (SqlDataReader sqlRdr = mMostRecentRevisionSqlCommand.ExecuteReader(CommandBehavior.SingleResult))
                {
                    string topic = null;

                    while (sqlRdr.Read())
                    {
                        try
                        {
                            // update the global to the key of last item processed
                            mLargestKey = (long)sqlRdr[0];

                            // Skip over events that were sent by this instance
                            Guid sourceBrokerKey = (Guid)sqlRdr[1];
                            // This instance's own rows were already delivered by the local broker
                            // when published. Firing them again would deliver them twice.
                            if (sourceBrokerKey == mInstanceId)
                            {
                                continue;
                            }

                            // Get the field values for the object from the database
                            topic = (string)sqlRdr[2];
                            // A DBNull type becomes null, and Type.GetType then throws, so the row
                            // is logged and skipped.
                            string type = sqlRdr[3] as string;
                            string payload = sqlRdr[4] as string;

                            // If the client and server contain the same object, then fire the event on the local control instance
                            Type localType = Type.GetType(type, true);
                            // With throwOnError true, a type this process cannot load throws
                            // instead of returning null, so the row is logged and skipped. A
                            // payload that is not a DistributedEventArgs fails the cast with the
                            // same result.
                            DistributedEventArgs e = (DistributedEventArgs)Serialization.Deserialize(localType, payload);

                            // These keys are set only here. Because own rows were skipped, they
                            // always differ, so FiredFromThisProcess is false for every replayed
                            // event.
                            e.EventBrokerKeyOfEventArgs = sourceBrokerKey;
                            e.LocalEventBrokerKey = mInstanceId;

                            // Passing this extension as sender lets FiredEvent recognise the
                            // replay and not queue it again. A failing row is logged and the loop
                            // moves on, with mLargestKey already past it.
                            HostedEventBroker.EventBroker.Fire(topic, this, FireHandlerRestriction, this, e);
                        }
                        catch (Exception e)
                        {
                            Log.ErrorFormat(5587, "Unable to process Event '{0}' locally. {1}", topic, e.GetExceptionChain());
                        }
                    }
                }

                lock (TResponseTimer)
                {
                    TResponseTimer.Restart();
                }
            }
            catch (Exception e)
            {
                Log.ErrorFormat(5021, "Unable to process Event from Database. {0}", e);
                // Sleeps on the consumer thread, which also holds back queued outgoing events.
                // ReconnectSqlServer then queues a marker, so while the database is down a retry
                // runs about every 5 s.
                Thread.Sleep(5000);
                ReconnectSqlServer();
            }
        }

        /// <summary>
        /// Reconnect error, it's safe to call this, it can handle connection states.
        /// </summary>
        private void ReconnectSqlServer()
        {
            try
            {
                // The field is cleared before Stop so the next PublishEvents calls
                // SqlDependency.Start again even if Stop throws.
                string connectionStringClosure = mNotificationConnectionString;
                mNotificationConnectionString = null;

                if (connectionStringClosure != null)
                {
                    SqlDependency.Stop(connectionStringClosure);
                }
            }
            catch (Exception e)
            {
                Log.ErrorFormat(5597, "Unable to stop dependency event. {0}", e.GetExceptionChain());
            }

            // Called from the timer, the notification thread and the consumer. While started, it
            // wakes the consumer with a null marker and restarts the clock so the watchdog waits
            // another full 120 s. Once stopped, it resets the clock to 0 and adds nothing, because
            // the collection is completed.
            lock (TResponseTimer)
            {
                if (mStarted)
                {
                    mBlockingCollection.Add(null); //picked up by the while() that is dequeuing BlockingCollection that connection need to be re-established
                    TResponseTimer.Restart();
                }
                else
                {
                    TResponseTimer.Reset();
                }
            }
        }

        /// <summary>
        /// Reconnects the Sql Server.
        /// </summary>
        /// <param name="dummy"></param>
        private void ReconnectSqlServer(object dummy)
        {
            // No response was received from the database for too long, reconnect
            long elapsedMilliseconds;
            lock (TResponseTimer)
            {
                elapsedMilliseconds = TResponseTimer.ElapsedMilliseconds;
            }

            // The clock is restarted only by PublishEvents passes and reconnects, so with no table
            // changes at all a reconnect still follows 120 s of quiet. A reset clock reads 0, so
            // nothing happens before Start or after Stop.
            if (elapsedMilliseconds < 120000)
            {
                return;
            }

            Log.ErrorFormat(5588, "No response message received for {0}ms.  Attempting to reestablish connection", elapsedMilliseconds);
            ReconnectSqlServer();
        }

        /// <summary>
        /// Gets the most recent revision.
        /// </summary>
        /// <param name="sqlConnection">The SQL connection.</param>
        /// <returns></returns>
        private long GetMostRecentRevision(SqlConnection sqlConnection)
        {
            using (SqlCommand sqlCommand = sqlConnection.CreateCommand())
            {
                // isnull turns the MAX of an empty table into 0; a result that is not a long also
                // yields 0.
                sqlCommand.CommandText = @"SELECT isnull(MAX(sk),0) FROM dbo.DistributedEvent";
                sqlCommand.CommandType = CommandType.Text;
                object result = sqlCommand.ExecuteScalar();
                return result is long ? (long)result : 0;
            }
        }

        /// <summary>
        /// Database SqlDependency notification callback.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Data.SqlClient.SqlNotificationEventArgs"/> instance containing the event data.</param>
        private void DependencyOnChange(object sender, SqlNotificationEventArgs e)
        {
            // Runs on a SqlClient notification thread, not the consumer thread, so it only queues
            // work and touches no connection.
            try
            {
                // Error and Invalid mean this subscription delivers nothing further, so the
                // listener is rebuilt and NotificationError raised. Other types need only the
                // re-read queued in finally.
                if (e.Info == SqlNotificationInfo.Error || e.Info == SqlNotificationInfo.Invalid)
                {
                    ReconnectSqlServer();
                    Log.ErrorFormat(5298, "Database event notification. {0}, {1}", e.Type, e.Info);

                    if (mNotificationError != null)
                    {
                        mNotificationError(this, EventArgs.Empty);
                    }
                }
                else
                {
                    Log.TraceFormat("Database event notification. {0}, {1}", e.Type, e.Info);
                }
            }
            catch (Exception d)
            {
                ReconnectSqlServer();
                Log.ErrorFormat(5299, "Unable to process Dependency event. {0}", d.GetExceptionChain());
            }
            finally
            {
                // Every notification queues a read because each SqlDependency fires only once. On
                // error this adds a second marker beside the one from ReconnectSqlServer, which
                // only causes an extra pass.
                if (mStarted)
                {
                    mBlockingCollection.Add(null);
                }
            }
        }

        /// <summary>
        /// Removes all the old events in the DistributedEvent table.  useful for system start up.
        /// </summary>
        public void PurgeOldEvents()
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    conn.Open();
                    // Deletes rows for every channel and instance on its own connection, so it can
                    // run before Start. Events other instances have not yet read are lost.
                    cmd.CommandText = "delete from dbo.DistributedEvent;";
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops the notification listener; the consumer thread and the watchdog are ended
                // only by Stop.
                ReconnectSqlServer();
                HostedEventBroker.Dispose();
            }
        }

        /// <summary>
        /// Consumes the blocking collection and publishes the events.
        /// </summary>
        private void BlockingCollectionThreadStart()
        {
            // The single consumer: all SQL work of this class runs here, which is why the shared
            // connection and commands need no locking. GetConsumingEnumerable blocks until an item
            // arrives and ends after CompleteAdding once the queue is empty.
            while (mStarted)
            {
                try
                {
                    foreach (RemoteEvent remoteEvent in mBlockingCollection.GetConsumingEnumerable())
                    {
                        if (remoteEvent != null)
                        {
                            RegisterDistributedEvent(remoteEvent);
                        }
                        else
                        {
                            PublishEvents();
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception ends the enumeration, and the outer loop starts a new one while
                    // still started.
                    Log.ErrorFormat(5585, "SQLBrokerManagerExtension Publish exception. {0}", e.GetExceptionChain());
                }
            }

            Console.WriteLine(@"SQLBrokerManagerExtension is stopped.");
        }
    }
}
