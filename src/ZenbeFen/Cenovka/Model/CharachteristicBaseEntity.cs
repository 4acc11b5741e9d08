/*
 * Base SQLite row for characteristic labels, with each label scoped to one batch.
 */
using System;
using Cenovka.CrossStack.Shared.DTO;
using SQLite;

namespace Cenovka.Model
{
    public class CharachteristicBaseEntity
    {
        [PrimaryKey, MaxLength(100)] public string SqliteId { get; set; } = null;
        public string Label { get; set; } = null;

        [Indexed(Name = "IX_BatchId")] public string BatchId { get; set; } = null;

        protected void ApplyDTO(Guid batchId, string label)
        {
            Label = label;
            // For example, label Red gives the batch GUID, a slash, then Red. A repeated label
            // within one batch yields the same primary key.
            SqliteId = $"{batchId}/{label}";
            BatchId = batchId.ToString();
        }
    }
}
