namespace Alrora.Core
{
    /// <summary>
    /// Specifies known integrator libraries which may appear in strings logged by the sender/receiver components.
    /// </summary>
    public enum IntegratorComponent
    {
        /// <summary>
        /// Not recognized.
        /// </summary>
        None,

        /// <summary>
        /// Message from Remote Agent.
        /// </summary>
        RemoteAgent,

        /// <summary>
        /// Message from Updater A.
        /// </summary>
        UpdaterA,

        /// <summary>
        /// Message from Updater B.
        /// </summary>
        UpdaterB,

        /// <summary>
        /// Message from Integrator.Gateway.
        /// </summary>
        Gateway,
        
        /// <summary>
        /// Message from Mongo service
        /// </summary>
        Mongo
    }
}
