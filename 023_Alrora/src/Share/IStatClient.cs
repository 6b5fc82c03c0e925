using System;
using System.Collections.Generic;
using Alrora.Share;
using System.Threading.Tasks;

namespace Alrora.Share
{
    /// <summary>
    /// interface StatClient for passing online stat to remote module
    /// </summary>
    public interface IStatClient
    {
        ///<summary>The unique key to the client.</summary>
        string ClientId { get; }

        /// <summary>
        /// Gets or sets the last register.
        /// </summary>
        /// <value>
        /// The last register.
        /// </value>
        DateTime LastRegister { get; set; }

        /// <summary>
        /// Pushes the statistics.
        /// </summary>
        /// <param name="cache">The cache.</param>
        Task PushStatistics(Dictionary<Guid, Dictionary<Int64, TempStatsCache>> cache);
        /// <summary>
        /// Gets a value indicating whether this instance is signal R.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is signal R; otherwise, <c>false</c>.
        /// </value>
        bool IsSignalR { get; }

        /// <summary>
        /// Registers the specified client.
        /// </summary>
        /// <param name="client">The client.</param>
        void Register(IStatClient client);
    }
}
