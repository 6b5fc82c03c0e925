// Stand-in for the Insight.Database package (not served here): QuerySqlAsync<T> runs the SQL over
// the connection, binds the parameter object's properties as @Name parameters and maps each row's
// columns onto the properties of T with the same names.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Insight.Database
{
    public static class DBConnectionExtensions
    {
        public static async Task<IList<T>> QuerySqlAsync<T>(this IDbConnection connection, string sql, object parameters = null,
            CancellationToken cancellationToken = default(CancellationToken)) where T : new()
        {
            var dbConnection = (DbConnection)connection;
            bool opened = false;
            if (dbConnection.State != ConnectionState.Open)
            {
                await dbConnection.OpenAsync(cancellationToken);
                opened = true;
            }
            try
            {
                using (DbCommand command = dbConnection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.CommandType = CommandType.Text;
                    if (parameters != null)
                    {
                        foreach (PropertyInfo property in parameters.GetType().GetProperties())
                        {
                            DbParameter parameter = command.CreateParameter();
                            parameter.ParameterName = "@" + property.Name;
                            parameter.Value = property.GetValue(parameters) ?? DBNull.Value;
                            command.Parameters.Add(parameter);
                        }
                    }

                    var results = new List<T>();
                    using (DbDataReader reader = await command.ExecuteReaderAsync(cancellationToken))
                    {
                        var setters = new PropertyInfo[reader.FieldCount];
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            setters[i] = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                            if (setters[i] != null && !setters[i].CanWrite)
                                setters[i] = null;
                        }

                        while (await reader.ReadAsync(cancellationToken))
                        {
                            var item = new T();
                            for (int i = 0; i < setters.Length; i++)
                            {
                                if (setters[i] == null || reader.IsDBNull(i))
                                    continue;
                                Type target = Nullable.GetUnderlyingType(setters[i].PropertyType) ?? setters[i].PropertyType;
                                object value = reader.GetValue(i);
                                if (target.IsEnum)
                                    value = Enum.ToObject(target, value);
                                else if (!target.IsInstanceOfType(value))
                                    value = Convert.ChangeType(value, target);
                                setters[i].SetValue(item, value);
                            }
                            results.Add(item);
                        }
                    }
                    return results;
                }
            }
            finally
            {
                if (opened)
                    dbConnection.Close();
            }
        }
    }
}
