/*
 * Maps MessageStatisticHistory onto its table with its own database-generated key. Unlike
 * MessageStatistic, where ExternalDeviceId is the key, any number of rows here can share one
 * device id. Each row keeps the four counts, their deleted counts and MeasurementDateTime under
 * same-named columns.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Alrora.Queue
{
    public partial class MessageStatisticHistoryConfiguration : EntityTypeConfiguration<MessageStatisticHistory>
    {
        public MessageStatisticHistoryConfiguration()
        {
            // Primary Key
            this.HasKey(t => t.MessageStatisticHistoryId);

            // Configuration table mapping
            this.ToTable("MessageStatisticHistory");
            this.Property(t => t.MessageStatisticHistoryId).HasColumnName("MessageStatisticHistoryId").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(t => t.ExternalDeviceId).HasColumnName("ExternalDeviceId");
            this.Property(t => t.Queued).HasColumnName("Queued");
            this.Property(t => t.Processed).HasColumnName("Processed");
            this.Property(t => t.Errors).HasColumnName("Errors");
            this.Property(t => t.Filtered).HasColumnName("Filtered");
            this.Property(t => t.QueuedDeleted).HasColumnName("QueuedDeleted");
            // These deleted counts are mapped in a different order than in MessageStatistic;
            // columns are matched by name, so the order has no effect.
            this.Property(t => t.ErrorsDeleted).HasColumnName("ErrorsDeleted");
            this.Property(t => t.FilteredDeleted).HasColumnName("FilteredDeleted");
            this.Property(t => t.ProcessedDeleted).HasColumnName("ProcessedDeleted");
            this.Property(t => t.MeasurementDateTime).HasColumnName("MeasurementDateTime");

        }
    }
}
