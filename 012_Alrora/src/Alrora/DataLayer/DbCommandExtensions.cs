using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Alrora.DataLayer
{
    public static class DbCommandExtensions
    {
        /// <summary>
        /// Writes the command text followed by one line per parameter: name, type and value.
        /// </summary>
        public static void ToStringBuilder(this DbCommand command, StringBuilder output)
        {
            output.Append(command.CommandText);
            foreach (DbParameter parameter in command.Parameters)
            {
                output.AppendLine();
                output.AppendFormat("-- {0}: {1} {2} = {3}", parameter.ParameterName, parameter.Direction, parameter.DbType,
                    parameter.Value == null || parameter.Value == DBNull.Value ? "null" : Convert.ToString(parameter.Value));
            }
        }
    }
}
