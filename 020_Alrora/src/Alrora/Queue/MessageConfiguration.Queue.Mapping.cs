/*
 * Maps the Message entity onto the Message table with a database-generated MessageId and caps
 * MessageIdentifier at 256 characters. Each message links to exactly one ExternalDevice and to at
 * most one MessageData row.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Alrora.Queue
{
    public partial class MessageConfiguration : EntityTypeConfiguration<Message>
    {
        public MessageConfiguration()
        {
            // Primary Key
            this.HasKey(t => t.MessageId);

            // Properties
            this.Property(t => t.MessageIdentifier)
                .HasMaxLength(256);

            // Configuration table mapping
            this.ToTable("Message");
            this.Property(t => t.MessageId).HasColumnName("MessageId").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(t => t.ExternalDeviceId).HasColumnName("ExternalDeviceId");
            this.Property(t => t.MessageDataId).HasColumnName("MessageDataId");
            this.Property(t => t.QueueTypeCode).HasColumnName("QueueTypeCode");
            this.Property(t => t.CorrelationKey).HasColumnName("CorrelationKey");
            this.Property(t => t.HasProcessingHistory).HasColumnName("HasProcessingHistory");
            this.Property(t => t.SourceUri).HasColumnName("SourceUri");
            this.Property(t => t.MessageType).HasColumnName("MessageType");
            // Without IsRequired, MessageIdentifier may be null; only its length is checked.
            this.Property(t => t.MessageIdentifier).HasColumnName("MessageIdentifier");
            this.Property(t => t.MessageDateTime).HasColumnName("MessageDateTime");
            this.Property(t => t.PatientId).HasColumnName("PatientId");
            this.Property(t => t.AccountNumber).HasColumnName("AccountNumber");
            this.Property(t => t.ExamId).HasColumnName("ExamId");
            this.Property(t => t.Keywords).HasColumnName("Keywords");
            this.Property(t => t.MessageSize).HasColumnName("MessageSize");
            this.Property(t => t.AttachmentSize).HasColumnName("AttachmentSize");
            this.Property(t => t.CreatedDateTime).HasColumnName("CreatedDateTime");
            // The precomputed views class lists these same columns under a hash of the model, so
            // adding, removing or renaming a mapping here makes EF reject those views until they
            // match again.
            this.Property(t => t.ModifiedDateTime).HasColumnName("ModifiedDateTime");

            // Relationships
            this.HasRequired(t => t.ExternalDevice)
                .WithMany(t => t.Messages)
                .HasForeignKey(d => d.ExternalDeviceId)
                .WillCascadeOnDelete(false);
            // Cascade delete is off above, so deleting an ExternalDevice that still has messages
            // fails on the foreign key instead of removing them. This optional link lets
            // MessageDataId be null and lets many messages share one MessageData row.
            this.HasOptional(t => t.MessageData)
                .WithMany(t => t.Messages)
                .HasForeignKey(d => d.MessageDataId);

        }
    }
}
