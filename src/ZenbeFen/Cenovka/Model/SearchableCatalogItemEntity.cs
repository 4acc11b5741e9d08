/*
 * A SQLite row for one catalog item that can be searched and filtered by description, module,
 * product group and ten characteristic columns. FromDTO copies the description, the grouping
 * fields, the characteristics and InsertOrderIndex from the DTO. It then has BaseEntity's
 * ApplyDTOBaseInfo fill the inherited fields from the batch id and the DTO.
 */
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.DTO;
using SQLite;
using System;

namespace Cenovka.Model
{
    public class SearchableCatalogItemEntity : BaseEntity
    {
        /// <summary>
        /// Every text column in this entity is limited to 255 characters.
        /// </summary>
        [MaxLength(255)]
        public string? Description { get; set; } = null;

        [MaxLength(255)]
        public string? Module { get; set; } = null;

        [MaxLength(255)]
        public string? ProductGroup { get; set; } = null;

        /// <summary>
        /// Characteristic1 to Characteristic10 are ten parallel columns with the same limit. Each
        /// one pairs with a selected view-model of the same number in
        /// SelectedSearchableCatalogItemFilters.
        /// </summary>
        [MaxLength(255)]
        public string? Characteristic1 { get; set; } = null;

        [MaxLength(255)]
        public string? Characteristic2 { get; set; } = null;

        [MaxLength(255)]
        public string? Characteristic3 { get; set; } = null;

        [MaxLength(255)]
        public string? Characteristic4 { get; set; } = null;

        [MaxLength(255)]
        public string? Characteristic5 { get; set; } = null;

        [MaxLength(255)]
        public string? Characteristic6 { get; set; } = null;

        [MaxLength(255)]
        public string? Characteristic7 { get; set; } = null;

        [MaxLength(255)]
        public string? Characteristic8 { get; set; } = null;

        [MaxLength(255)]
        public string? Characteristic9 { get; set; } = null;

        [MaxLength(255)]
        public string? Characteristic10 { get; set; } = null;

        /// <summary>
        /// Copied from the DTO rather than generated on the device, so it keeps the order the DTO
        /// source gave the items.
        /// </summary>
        public int InsertOrderIndex { get; set; }

        public static SearchableCatalogItemEntity FromDTO(Guid batchId, SearchableCatalogItemDto searchableCatalogItemDto)
        {
            var entity = new SearchableCatalogItemEntity
            {
                Description = searchableCatalogItemDto.Description,
                Module = searchableCatalogItemDto.Module,
                ProductGroup = searchableCatalogItemDto.ProductGroup,

                InsertOrderIndex = searchableCatalogItemDto.InsertOrderIndex,
                Characteristic1 = searchableCatalogItemDto.Characteristic1,
                Characteristic2 = searchableCatalogItemDto.Characteristic2,
                Characteristic3 = searchableCatalogItemDto.Characteristic3,
                Characteristic4 = searchableCatalogItemDto.Characteristic4,
                Characteristic5 = searchableCatalogItemDto.Characteristic5,
                Characteristic6 = searchableCatalogItemDto.Characteristic6,
                Characteristic7 = searchableCatalogItemDto.Characteristic7,
                Characteristic8 = searchableCatalogItemDto.Characteristic8,
                Characteristic9 = searchableCatalogItemDto.Characteristic9,
                Characteristic10 = searchableCatalogItemDto.Characteristic10
            };
            // This runs after the initializer, so the inherited fields are set last, from batchId
            // and the DTO.
            entity.ApplyDTOBaseInfo(batchId, searchableCatalogItemDto);
            return entity;
        }
    }
}
