using System.ServiceModel;

namespace Alrora
{
    /// <summary>
    /// Closing of WCF objects that may be faulted or already gone.
    /// </summary>
    internal static class CommunicationObjectExtensions
    {
        /// <summary>Closes the object, or aborts it when it is faulted or closing fails; null is ignored.</summary>
        public static void SafeClose(this ICommunicationObject communicationObject)
        {
            if (communicationObject == null)
                return;
            try
            {
                if (communicationObject.State == CommunicationState.Faulted)
                    communicationObject.Abort();
                else
                    communicationObject.Close();
            }
            catch
            {
                communicationObject.Abort();
            }
        }
    }
}
