/*
 * Maps MessageData onto the MessageData table with a database-generated MessageDataId, the value
 * that Message rows store in their optional MessageDataId link; the other properties keep their
 * names as columns.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Alrora.Queue
{
    public partial class MessageDataConfiguration : EntityTypeConfiguration<MessageData>
    {
        public MessageDataConfiguration()
        {
            // Primary Key
            this.HasKey(t => t.MessageDataId);

            // Configuration table mapping
            this.ToTable("MessageData");
            this.Property(t => t.MessageDataId).HasColumnName("MessageDataId").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(t => t.PluginClassName).HasColumnName("PluginClassName");
            this.Property(t => t.DataStorageFormat).HasColumnName("DataStorageFormat");
            // Neither byte column gets IsRequired or HasMaxLength, so both may be null and have no
            // length limit.
            this.Property(t => t.MessageDataBytes).HasColumnName("MessageDataBytes");
            this.Property(t => t.AttachmentDataBytes).HasColumnName("AttachmentDataBytes");
            this.Property(t => t.CreatedDateTime).HasColumnName("CreatedDateTime");

        }
    }
}
