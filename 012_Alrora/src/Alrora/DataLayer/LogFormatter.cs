/*
 * Replaces Entity Framework's default database log with one entry per finished command: the
 * command rendered by ToStringBuilder, followed by an outcome line with the elapsed milliseconds
 * from the base Stopwatch. Command-start, connection and transaction events are not written.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Interception;
using System.Text;
using System.Threading.Tasks;
using Alrora.Core;
using Alrora.Share;

namespace Alrora.DataLayer
{
    public class LogFormatter : DatabaseLogFormatter
    {
        public LogFormatter(DbContext context, Action<String> writeAction) : base(context, writeAction) { }
        /// <summary>
        /// Left empty so the command text appears only once, together with its outcome, in
        /// LogResult.
        /// </summary>
        public override void LogCommand<TResult>(DbCommand command, DbCommandInterceptionContext<TResult> interceptionContext) { return; }

        public override void LogResult<TResult>(DbCommand command,
            DbCommandInterceptionContext<TResult> interceptionContext)
        {
            // The capacity is only a size hint; the builder still grows if the rendered command is
            // longer.
            StringBuilder output = new StringBuilder(command.CommandText.Length * 2);
            command.ToStringBuilder(output);
            output.AppendLine();

            // The exception is checked first, so a failed command always reports Failed with its
            // exception chain; Canceled is reported only when there is no exception.
            if (interceptionContext.Exception != null)
            {
                output.AppendFormat("Failed {0} ms. {1}", Stopwatch.ElapsedMilliseconds, interceptionContext.Exception.GetExceptionChain(false));
                output.AppendLine();
            }
            else if (interceptionContext.TaskStatus.HasFlag(TaskStatus.Canceled))
            {
                output.AppendFormat("Canceled {0} ms.", Stopwatch.ElapsedMilliseconds);
                output.AppendLine();
            }
            else
            {
                output.AppendFormat("Success {0} ms.", Stopwatch.ElapsedMilliseconds);
                output.AppendLine();
            }
            Write(output.ToString());
        }

        /// <summary>
        /// These empty overrides keep connection and transaction events out of the log.
        /// </summary>
        public override void Opened(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public override void Closed(DbConnection connection, DbConnectionInterceptionContext interceptionContext) { }
        public override void BeganTransaction(DbConnection connection, BeginTransactionInterceptionContext interceptionContext) { }
        public override void Committed(DbTransaction transaction, DbTransactionInterceptionContext interceptionContext) { }
    }
}
