/*
 * Runs database operations through Entity Framework's SQL Azure retrying strategy and marks the
 * current logical call flow as already inside a retried execution. The mark lives in the logical
 * CallContext, so any nested Execute or ExecuteAsync on the same flow sees RetriesOnFailure as
 * false and runs its operation directly instead of starting a second retry loop. Only the
 * outermost call sets and clears the mark. Failures are logged at debug level with their exception
 * chain and rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.DataLayer
{
    public class SuspendableSqlAzureExecutionStrategy : IDbExecutionStrategy
    {
        private readonly SqlAzureExecutionStrategy m_AzureExecutionStrategy;

        private static readonly Alrora.Share.Logger.Logger Logger = Alrora.Share.Logger.LogManager.GetLogger("SuspendableSqlAzureExecutionStrategy");

        public SuspendableSqlAzureExecutionStrategy()
        {
            m_AzureExecutionStrategy = new SqlAzureExecutionStrategy();
        }


        /// <summary>
        /// Reads as false when nothing is stored under the key, for example before the first outer
        /// call on this flow.
        /// </summary>
        private static bool Suspend
        {
            get
            {
                bool? suspend = ((bool?)CallContext.LogicalGetData("SuspendExecutionStrategy"));
                return suspend.HasValue ? suspend.GetValueOrDefault() : false;
            }
            set
            {
                CallContext.LogicalSetData("SuspendExecutionStrategy", value);
            }
        }


        /// <summary>
        /// False only while an outer call on this logical flow is running the retrying strategy.
        /// </summary>
        public bool RetriesOnFailure { get { return !Suspend; } }

        public virtual void Execute(Action operation)
        {
            if (!RetriesOnFailure)
            {
                // A nested call runs once with no retry, so a failure propagates out through the
                // outer operation to the outer strategy, which applies its own retry handling.
                operation();
            }
            else
            {
                try
                {
                    // Set before delegating so that nested calls made by the operation, including
                    // those made on retries, see the mark.
                    Suspend = true;
                    m_AzureExecutionStrategy.Execute(operation);
                }
                catch (Exception e)
                {
                    // Runs once for each failure that escapes the retry strategy, and the bare
                    // throw keeps the original stack.
                    Logger.Debug("DB error " + e.GetExceptionChain(false));
                    throw;
                }
                finally
                {
                    // Cleared rather than restored, because only the outermost call reaches this
                    // branch and the flag was false before it.
                    Suspend = false;
                }
            }
        }


        public virtual TResult Execute<TResult>(Func<TResult> operation)
        {
            if (!RetriesOnFailure)
            {
                return operation();
            }
            else
            {
                try
                {
                    Suspend = true;
                    return m_AzureExecutionStrategy.Execute(operation);
                }
                catch (Exception e)
                {
                    Logger.Debug("DB error " + e.GetExceptionChain(false));
                    throw;
                }
                finally
                {
                    Suspend = false;
                }
            }
        }

        public virtual async Task ExecuteAsync(Func<Task> operation, System.Threading.CancellationToken cancellationToken)
        {
            if (!RetriesOnFailure)
            {
                await operation();
            }
            else
            {
                try
                {
                    Suspend = true;
                    await m_AzureExecutionStrategy.ExecuteAsync(operation, cancellationToken);
                }
                catch (Exception e)
                {
                    Logger.Debug("DB error " + e.GetExceptionChain(false));
                    throw;
                }
                finally
                {
                    // The async overloads follow the same pattern, and the mark is cleared after
                    // the awaited strategy finishes or throws.
                    Suspend = false;
                }
            }
        }

        public virtual async Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> operation, System.Threading.CancellationToken cancellationToken)
        {
            if (!RetriesOnFailure)
            {
                return await operation();
            }
            else
            {
                try
                {
                    Suspend = true;
                    return await m_AzureExecutionStrategy.ExecuteAsync<TResult>(operation, cancellationToken);
                }
                catch (Exception e)
                {
                    Logger.Debug("DB error " + e.GetExceptionChain(false));
                    throw;
                }
                finally
                {
                    Suspend = false;
                }
            }
        }
    }
}
