using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;
using Alrora.Core;

namespace Alrora.Share
{
    /// <summary>
    /// DeviceStatusItem Class.
    /// </summary>
    [DataContract]
    public class DeviceStatusItem
    {
        /// <summary>
        /// Under data-contract serialization only DataMember properties travel. DeviceKey and
        /// UpdateType are not members, so a receiver sees Guid.Empty and the default update type.
        /// </summary>
        private string mStatus;
        private Guid mDeviceKey;
        private Color? mColor;
        private List<NetworkConnection> mNetworkStatus;
        private StatusUpdateType mUpdateType;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStatusItem"/> class.
        /// </summary>
        public DeviceStatusItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceStatusItem"/> class.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="status">The status.</param>
        public DeviceStatusItem(Color color, string status)
            : this()
        {
            Color = color;
            Status = status;
        }

        /// <summary>
        /// Gets or sets the device key.
        /// </summary>
        /// <value>
        /// The device key.
        /// </value>
        public Guid DeviceKey
        {
            get { return mDeviceKey; }
            set { mDeviceKey = value; }
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        [DataMember]
        public Color? Color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        [DataMember]
        public string Status
        {
            get { return mStatus; }
            set { mStatus = value.Truncate(2000, true); }
        }

        /// <summary>
        /// Gets or sets the network status.
        /// </summary>
        /// <value>
        /// The network status.
        /// </value>
        [DataMember]
        public List<NetworkConnection> NetworkStatus
        {
            get { return mNetworkStatus; }
            set { mNetworkStatus = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty
        {
            // Color does not count: an item with only a colour, a whitespace status and an empty
            // list is empty.
            get { return string.IsNullOrWhiteSpace(Status) && (NetworkStatus == null || NetworkStatus.Any() == false); }
        }

        /// <summary>
        /// Gets or sets the type of the update.
        /// </summary>
        /// <value>
        /// The type of the update.
        /// </value>
        public StatusUpdateType UpdateType
        {
            get { return mUpdateType; }
            set { mUpdateType = value; }
        }

        /// <summary>
        /// Copies from.
        /// </summary>
        /// <param name="rhs">The RHS.</param>
        public void CopyFrom(DeviceStatusItem rhs)
        {
            // Copies Color, Status and NetworkStatus but keeps this item's DeviceKey and
            // UpdateType. The list is shared with rhs, not copied.
            var status = rhs.Status;
            Color = rhs.Color;
            Status = status;
            NetworkStatus = rhs.NetworkStatus;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            Guid key = DeviceKey;
            // The list adds its reference hash, matching the reference comparison in Equals. Color
            // is left out, which Equals permits. The sum wraps in the default unchecked context.
            // Changing Status or NetworkStatus changes the hash, so do not mutate an item held in
            // a hash set or as a dictionary key.
            int hash = key.GetHashCode();
            if (Status != null) hash += Status.GetHashCode();
            if (NetworkStatus != null) hash += NetworkStatus.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            var a = obj as DeviceStatusItem;
            if (a != null &&
                a.DeviceKey == DeviceKey &&
                a.Status == Status &&
                ((a.Color != null && Color != null && a.Color.Value == Color.Value) || (a.Color == null && Color == null)))
            {
                // NetworkStatus matches only when both refer to the same list or both are null, so
                // equal contents in separate lists compare unequal. UpdateType is ignored.
                return a.NetworkStatus == NetworkStatus;
            }

            return false;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Example: Status "Online" with NetworkStatus null gives "Online, ". An empty Status
            // with a list gives only the list text.
            return string.Format(
                "{0}{1}{2}",
                Status,
                !string.IsNullOrEmpty(Status) ? ", " : "",
                NetworkStatus == null ? "" : NetworkStatus.Stringify(", "));
        }
    }
}
