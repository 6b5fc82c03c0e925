// Stand-in for the EFExtensions package (Microsoft.Data.Extensions): turns the rows of a data
// reader into objects through a caller-given shaper.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Microsoft.Data.Extensions
{
    public static class Materializer
    {
        public static Materializer<T> CreateMaterializer<T>(Func<IDataRecord, T> shaper)
        {
            return new Materializer<T>(shaper);
        }
    }

    public sealed class Materializer<T>
    {
        private readonly Func<IDataRecord, T> m_Shaper;

        public Materializer(Func<IDataRecord, T> shaper)
        {
            m_Shaper = shaper ?? throw new ArgumentNullException(nameof(shaper));
        }

        /// <summary>
        /// Shapes the rows of the reader's current result set; the reader is left open so the
        /// caller can move on to its next result.
        /// </summary>
        public IEnumerable<T> Materialize(DbDataReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));
            while (reader.Read())
            {
                yield return m_Shaper(reader);
            }
        }

        public IEnumerable<T> Materialize(DbCommand command)
        {
            return Materialize(command, CommandBehavior.Default);
        }

        /// <summary>
        /// Runs the command and shapes its rows. A closed connection is opened for the read and
        /// closed again afterwards.
        /// </summary>
        public IEnumerable<T> Materialize(DbCommand command, CommandBehavior commandBehavior)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            var connection = command.Connection;
            var opened = false;
            if (connection != null && connection.State == ConnectionState.Closed)
            {
                connection.Open();
                opened = true;
            }
            try
            {
                using (var reader = command.ExecuteReader(commandBehavior))
                {
                    while (reader.Read())
                    {
                        yield return m_Shaper(reader);
                    }
                }
            }
            finally
            {
                if (opened)
                {
                    connection.Close();
                }
            }
        }
    }

    public static class DataExtensions
    {
        public static IEnumerable<T> Materialize<T>(this DbDataReader reader, Func<IDataRecord, T> shaper)
        {
            return new Materializer<T>(shaper).Materialize(reader);
        }
    }
}
