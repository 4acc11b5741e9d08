/*
 * Common SQLite columns for dropdown code tables, filled from DTOs by two ApplyDTO overloads. The
 * overload for IDropdownCodeDto calls the base overload and then adds IsHidden.
 */
using Cenovka.CrossStack.Shared.DTO;
using SQLite;
using System;

namespace Cenovka.Model
{
    public abstract class DropdownCodeEntityBase
    {
        [PrimaryKey]
        [MaxLength(100)]
        public string? SqliteId { get; set; } = null;

        [MaxLength(50)]
        public string? ServerId { get; set; } = null;

        /// <summary>
        /// Indexed so that rows can be looked up by batch.
        /// </summary>
        [MaxLength(50)]
        [Indexed(Name = "IX_BatchId")]
        public string? BatchId { get; set; } = null;

        [MaxLength(255)]
        public string? EntryLabel { get; set; } = null;

        public bool IsHidden { get; set; } 

        protected void ApplyDTO(Guid batchId, IDropdownCodeBaseDto dropdownCodeDto)
        {
            // The key joins the batch and the server id with an "x", so the same server item gets
            // one separate row for each batch.
            this.SqliteId = $"{batchId}x{dropdownCodeDto.Id}";
            this.ServerId = dropdownCodeDto.Id.ToString();
            this.EntryLabel = dropdownCodeDto.EntryLabel;
            this.BatchId = batchId.ToString();
        }

        protected void ApplyDTO(Guid batchId, IDropdownCodeDto dropdownCodeDto)
        {
            this.ApplyDTO(batchId, dropdownCodeDto as IDropdownCodeBaseDto);
            this.IsHidden = dropdownCodeDto.IsHidden;
        }
    }
}
