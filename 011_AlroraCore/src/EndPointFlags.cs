using System;

namespace Alrora.Core
{
    /// <summary>
    /// Defines flags describing the behaviour of endpoints.
    /// </summary>
    [Flags]
    public enum EndPointFlags
    {
        /// <summary>
        /// Default value. State of end-point should neither be establish nor affect the overall state of its containing channel.
        /// </summary>
        None = 0,

        /// <summary>
        /// The desired state of the end-point is "off" (i.e. intentionally disabled).
        /// </summary>
        /// <remarks>
        /// This flag will be used primarily to design GUI elements that are capable of changing the running state of individual end-points
        /// or entire channels when an operator wishes to intentionally suspend some communications. For example, an operator may wish to
        /// disable an end-point until a hardware repair is made later in the day, or until some other action occurs.
        /// 
        /// It could also be used to create an automated scheduling block to simply turn "off" some end-points and turn "on" others at a
        /// predefined time. For example, a communications channel may only be used to exchange data three times per day - 9:00, 13:00,
        /// and 17:00. Two schedulers can be place on the channel definition - one to set all end-points in the channel to "off" at 8:00, and
        /// another to set everything to "on" at 8:30. This will make switching between "on" and "off" states less error prone (e.g., if
        /// programmed manually - they are like to put the "on" time for some end-points but not others, or put different times for different
        /// end-points).
        /// </remarks>
        Off = 0x0001,

        /// <summary>
        /// The desired state of the end-point is 'on'.
        /// </summary>
        /// <remarks>
        /// The 'On' flag is suspended whenever the <see cref="Off"/> flag is enabled.
        /// </remarks>
        On = 0x0002,

        /// <summary>
        /// The actual state of the end-point is 'active'.
        /// </summary>
        /// <remarks>
        /// This is used to communicate the actual state of the end-point across tier boundaries - both within a single machine, and from
        /// application server to GUI client. Application server will set the flag internally and send a message to update GUI clients for
        /// all logged in users.
        /// </remarks>
        Active = 0x0004
    }
}
