/*
 * Maps ProcessingHistory onto its table with a database-generated key; each row holds a MessageId,
 * storage format, size, data bytes, processing time and creation time under same-named columns.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Alrora.Queue
{
    public partial class ProcessingHistoryConfiguration : EntityTypeConfiguration<ProcessingHistory>
    {
        public ProcessingHistoryConfiguration()
        {
            // Primary Key
            this.HasKey(t => t.ProcessingHistoryId);

            // Configuration table mapping
            this.ToTable("ProcessingHistory");
            this.Property(t => t.ProcessingHistoryId).HasColumnName("ProcessingHistoryId").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // No relationship is configured for MessageId, so EF neither navigates from these rows
            // to Message nor checks that the id exists.
            this.Property(t => t.MessageId).HasColumnName("MessageId");
            this.Property(t => t.DataStorageFormat).HasColumnName("DataStorageFormat");
            this.Property(t => t.MessageSize).HasColumnName("MessageSize");
            this.Property(t => t.MessageDataBytes).HasColumnName("MessageDataBytes");
            this.Property(t => t.ProcessingTime).HasColumnName("ProcessingTime");
            this.Property(t => t.CreatedDateTime).HasColumnName("CreatedDateTime");

        }
    }
}
