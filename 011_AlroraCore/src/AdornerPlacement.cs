namespace Alrora.Core
{
    /// <summary>
    /// Specifies placement of the adorner control in some parent containers.
    /// </summary>
    public enum AdornerPlacement
    {
        /// <summary>
        /// Places the adorner across the container on top of all other controls, dimming other controls uniformly.
        /// </summary>
        Across,

        /// <summary>
        /// Places the adorner within the container, dimming controls within the container uniformly.
        /// </summary>
        Inside,

        /// <summary>
        /// Places the adorner outside the container.
        /// </summary>
        /// <remarks>
        /// Dims all the controls other than the container.
        /// </remarks>
        Outside
    }
}
