/*
 * Describes a stored attachment: its name, compression type code, sizes before and after
 * compression, compressed bytes and creation time.
 */
using System;

namespace Alrora.Share.Entity
{
    /// <summary>
    /// Interface for an attachment
    /// </summary>
    public interface IAttachment
    {
        string Name{ get; set; } 

        string CompressionTypeCode { get; set; }  

        int UncompressedSize { get; set; } 

        int CompressedSize { get; set; } 

        byte[] CompressedFileBytes { get; set; } 

        DateTime CreatedDateTime { get; set; }

    }
}
