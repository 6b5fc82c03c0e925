/*
 * Maps QueueType values to one-letter codes and back, so a queue type can be kept as a single
 * character.
 */
using Alrora.Core;
using System;
using System.Collections.Generic;

namespace Alrora.Queue.Entity
{
    public class QueueTypeCode
    {
        /// <summary>
        /// Takes the first letter of the enum name, e.g. QueueType.Processed gives "P"; the decoder
        /// below depends on these initials staying distinct.
        /// </summary>
        public static string Convert(QueueType status)
        {
            return status.ToString().Substring(0, 1);
        }

        /// <summary>
        /// Matching is exact and case-sensitive; "p", an empty string or null all fall to default
        /// and throw ArgumentException.
        /// </summary>
        public static QueueType Convert(string status)
        {
            switch (status)
            {
                case "A":
                    return QueueType.All;
                case "E":
                    return QueueType.Error;
                case "F":
                    return QueueType.Filtered;
                case "P":
                    return QueueType.Processed;
                case "Q":
                    return QueueType.Queued;
                default:
                    throw new ArgumentException("QueueTypeCode is wrong  [" + status);
            }
        }
    }
}
