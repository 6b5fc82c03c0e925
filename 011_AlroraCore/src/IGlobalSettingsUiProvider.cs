using System.Threading.Tasks;

namespace Alrora.Core
{
    /// <summary>
    /// Provides an interface to reference the global properties functionality within the elemental user interface.
    /// </summary>
    public interface IGlobalSettingsUiProvider
    {
        /// <summary>
        /// Gets access to all currently loaded global properties.
        /// </summary>
        /// <value>
        /// A collection of global properties.
        /// </value>
        SafeObservable<IGlobalSetting> GlobalSettings { get; }

        /// <summary>
        /// Either select a matching global property in the user interface or load the actual global property from disk to select if asked.
        /// </summary>
        /// <param name="globalProperty">A <see cref="IGlobalSetting"/> that has been requested to be selected within the user interface.</param>
        /// <param name="reload">True if the global properties should be reloaded from disk before selecting.</param>
        Task PopulateGlobalAsync(IGlobalSetting globalProperty, bool reload);

        /// <summary>
        /// Prompt the user to edit the global property operator definable name and or description.
        /// </summary>
        /// <param name="globalProperty">A <see cref="GlobalMatch"/> reference to the global property in the user interface.</param>
        void EditGlobalProperty(GlobalMatch globalProperty);
    }
}
