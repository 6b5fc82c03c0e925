/*
 * Holds the data contracts exchanged with the license service, plus LicenseInfo. LicenseInfo is a
 * record of a granted license whose setters are private; its dates are cut to midnight and counted
 * in whole days from a fixed epoch. The date of DateTime.MaxValue marks a license that never ends:
 * it maps to day 0 and prints as Never.
 */
using System;
using System.Text;
using System.Runtime.Serialization;

namespace Alrora.License
{
    /// <summary>
    /// Communication layer Objects
    /// </summary>

    [DataContract]
    public class LogInfo
    {
        [DataMember]
        public int ErrorId { get; set; }
        [DataMember]
        public string ErrorLevel { get; set; }
        [DataMember]
        public string Text { get; set; }
    }

    [DataContract]
    public class LicenseRequest
    {
        [DataMember]
        public Guid HardwareId { get; set; }
        [DataMember]
        public string Licensee { get; set; }
        [DataMember]
        public string Company { get; set; }
        [DataMember]
        public LicenseType LicenseType { get; set; }
        [DataMember]
        public FeatureType Features { get; set; }
        [DataMember]
        public DateTime GrantDate { get; set; }
        [DataMember]
        public DateTime? ExpiryDate { get; set; }
    }

    [DataContract]
    public class LicenseInformation
    {
        [DataMember]
        public Guid HardwareId { get; set; }
        [DataMember]
        public string Licensee { get; set; }
        [DataMember]
        public string LicenseKey { get; set; }
        [DataMember]
        public string Error { get; set; }
    }

    [DataContract]
    public class UsageInfo
    {
        [DataMember]
        public string MacAddress { get; set; }
        [DataMember]
        public string Version { get; set; }
        [DataMember]
        public string Type { get; set; }       
        [DataMember]
        public int? Usage1 { get; set; }
        [DataMember]
        public int? Usage2 { get; set; }
        [DataMember]
        public int? Usage3 { get; set; }
        [DataMember]
        public string Usage4 { get; set; }
        [DataMember]
        public DateTime DateTime { get; set; }
    }

    /// <summary>
    /// To store and retrieve license info
    /// </summary>
    [DataContract]
    public class LicenseInfo
    {
        /// <summary>
        /// Epoch for the day counts below; a date before it gives a negative count.
        /// </summary>
        internal static readonly DateTime VeryFirstDate = new DateTime(2000, 1, 1);

        public LicenseInfo(short licenseInfoVersion, ProductType product, LicenseType licenseType, FeatureType features, DateTime grantDate, DateTime expiryDate, bool isPoiesis = false)
        {
            LicenseInfoVersion = licenseInfoVersion;
            Product = product;
            LicenseType = licenseType;
            Features = features;
            // Only the date part is kept. DataContractSerializer does not run this constructor, so
            // deserialized dates stay as they were sent.
            GrantDate = grantDate.Date;
            ExpiryDate = expiryDate.Date;
            IsPoiesis = isPoiesis;
        }

        public const int CurrentLicenseInfoVersion = 0;

        [DataMember]
        public short LicenseInfoVersion { get; private set; }
        [DataMember]
        public ProductType Product { get; private set; }
        [DataMember]
        public LicenseType LicenseType { get; private set; }
        [DataMember]
        public FeatureType Features { get; private set; }
        [DataMember]
        public DateTime GrantDate { get; private set; }
        [DataMember]
        public DateTime ExpiryDate { get; private set; }
        /// <summary>
        /// Private but still a data member, so it is serialized and restored while staying hidden
        /// from callers.
        /// </summary>
        [DataMember]
        private bool IsPoiesis { get; set; }

        public bool HasExpired
        {
            // ExpiryDate holds midnight, so the license counts as expired from just after the
            // midnight that opens the expiry day.
            get { return DateTime.Now > ExpiryDate; }
        }

        /// <summary>
        /// Determines whether this licence corresponds to a trial
        /// </summary>
        public bool IsTrial()
        {
            // For example, Features equal to Standard alone is not a trial, while a Features value
            // of zero is.
            return ((this.Features & (FeatureType.Standard | FeatureType.Professional | FeatureType.Enterprise)) == 0);
        }

        internal int GrantDateInDaysFromVeryFirstDate
        {
            // Example: a GrantDate 31 days after VeryFirstDate gives 31. The cast drops any
            // fraction, which cannot arise for midnight dates.
            get { return (int)(GrantDate - VeryFirstDate).TotalDays; }
        }

        internal int ExpiryDateInDaysFromVeryFirstDate
        {
            // The never-expires date maps to 0, the same as an expiry falling exactly on
            // VeryFirstDate.
            get { return ExpiryDate == DateTime.MaxValue.Date ? 0 : (int)(ExpiryDate - VeryFirstDate).TotalDays; }
        }

        public string Summary
        {
            get
            {
                var builder = new StringBuilder();
                builder.AppendFormat("Server Type:\t{0}\n", Features);
                builder.AppendFormat("License Type:\t{0}\n", LicenseType);
                // Dates print as day, the current culture's abbreviated month name and a
                // four-digit year. Lines are joined by \n, and the last line has no line break.
                builder.AppendFormat("License Start:\t{0}\n", GrantDate.ToString("dd/MMM/yyyy"));
                builder.AppendFormat("License End:\t{0}", ExpiryDate.Date == DateTime.MaxValue.Date ? "Never" : ExpiryDate.ToString("dd/MMM/yyyy"));
                return builder.ToString();
            }
        }
    }
}
