/*
 * Maps MessageStatistic onto the MessageStatistic table with ExternalDeviceId as the primary key,
 * so the table holds at most one row per device id. Each row carries queued, processed, error and
 * filtered counts, their deleted counts, last times, the Today counts with TodayDayOfYear, and
 * MeasurementDateTime, each under its property's name.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Alrora.Queue
{
    public partial class MessageStatisticConfiguration : EntityTypeConfiguration<MessageStatistic>
    {
        public MessageStatisticConfiguration()
        {
            // Primary Key
            this.HasKey(t => t.ExternalDeviceId);

            // Configuration table mapping
            this.ToTable("MessageStatistic");
            // No relationship to ExternalDevice is configured here, so EF itself does not check
            // that this id names an existing device.
            this.Property(t => t.ExternalDeviceId).HasColumnName("ExternalDeviceId");
            this.Property(t => t.Queued).HasColumnName("Queued");
            this.Property(t => t.Processed).HasColumnName("Processed");
            this.Property(t => t.Errors).HasColumnName("Errors");
            this.Property(t => t.Filtered).HasColumnName("Filtered");
            this.Property(t => t.QueuedDeleted).HasColumnName("QueuedDeleted");
            this.Property(t => t.ProcessedDeleted).HasColumnName("ProcessedDeleted");
            this.Property(t => t.ErrorsDeleted).HasColumnName("ErrorsDeleted");
            this.Property(t => t.FilteredDeleted).HasColumnName("FilteredDeleted");
            this.Property(t => t.LastQueuedDateTime).HasColumnName("LastQueuedDateTime");
            this.Property(t => t.LastProcessedDateTime).HasColumnName("LastProcessedDateTime");
            this.Property(t => t.LastErrorDateTime).HasColumnName("LastErrorDateTime");
            this.Property(t => t.QueuedToday).HasColumnName("QueuedToday");
            this.Property(t => t.ProcessedToday).HasColumnName("ProcessedToday");
            this.Property(t => t.ErrorsToday).HasColumnName("ErrorsToday");
            this.Property(t => t.FilteredToday).HasColumnName("FilteredToday");
            this.Property(t => t.TodayDayOfYear).HasColumnName("TodayDayOfYear");
            // MessageStatisticHistory maps the same count and deleted columns and
            // MeasurementDateTime, but none of the Last or Today columns.
            this.Property(t => t.MeasurementDateTime).HasColumnName("MeasurementDateTime");

        }
    }
}
