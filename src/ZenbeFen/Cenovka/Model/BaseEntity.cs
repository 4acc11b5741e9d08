/*
 * SQLite columns shared by catalog entities: a text primary key, server and batch ids with BatchId
 * indexed, and NanKey, all filled by ApplyDTOBaseInfo.
 */
using Cenovka.CrossStack.Shared.DTO;
using SQLite;

namespace Cenovka.Model
{
    public class BaseEntity
    {
        [PrimaryKey, MaxLength(100)]
        public string SqliteId { get; set; } = null;

        [MaxLength(50)]
        public string ServerId { get; set; } = null;

        [MaxLength(50), Indexed(Name = "IX_BatchId")]
        public string BatchId { get; set; } = null;

        public string NanKey { get; set; } = null;

        protected void ApplyDTOBaseInfo(Guid batchId, SearchableCatalogItemDto dto)
        {
            // Joining the batch and DTO ids with 'x' lets the same server item be stored once for
            // each batch.
            SqliteId = $"{batchId.ToString()}x{dto.Id.ToString()}";
            ServerId = dto.Id.ToString();
            BatchId = batchId.ToString();
            NanKey = dto.NanKey;
        }
    }
}
