/*
 * Maps the ExternalDevice entity onto the ExternalDevice table for Entity Framework, with
 * ExternalDeviceId as the key and DeviceKey and ChannelKey as required strings of at most 256
 * characters. Each HasColumnName ties a column to its property's current name, so renaming a
 * property leaves the column unchanged.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Alrora.Queue
{
    /// <summary>
    /// Setup the mapping and validation for the ExternalDevice class.
    /// </summary>
    public partial class ExternalDeviceConfiguration : EntityTypeConfiguration<ExternalDevice>
    {
        public ExternalDeviceConfiguration()
        {
            // Primary Key
            this.HasKey(t => t.ExternalDeviceId);

            // Properties
            this.Property(t => t.DeviceKey)
                .IsRequired()
                .HasMaxLength(256);
            // A null key, or one longer than 256 characters, fails EF validation on save.
            this.Property(t => t.ChannelKey)
                .IsRequired()
                .HasMaxLength(256);

            // Configuration table mapping
            this.ToTable("ExternalDevice");
            // The database assigns this id on insert, and EF reads it back into the entity.
            this.Property(t => t.ExternalDeviceId).HasColumnName("ExternalDeviceId").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(t => t.DeviceKey).HasColumnName("DeviceKey");
            this.Property(t => t.ChannelKey).HasColumnName("ChannelKey");
            this.Property(t => t.MessageRetentionInDays).HasColumnName("MessageRetentionInDays");
            this.Property(t => t.IsDeleted).HasColumnName("IsDeleted");
            this.Property(t => t.CreatedDateTime).HasColumnName("CreatedDateTime");
            this.Property(t => t.ModifiedDateTime).HasColumnName("ModifiedDateTime");

        }
    }
}
