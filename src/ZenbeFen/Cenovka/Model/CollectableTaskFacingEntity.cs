/*
 * A SQLite row for one collected facing record, linked to a task definition and an auditor batch,
 * and built from a server DTO by FromDTO. Guid identifiers are stored as strings. The two
 * timestamps are kept in text columns, and DateTimeOffset properties marked [Ignore] convert them
 * in both directions. Those properties write through ToSortableString and read back with
 * invariant-culture parsing, so the stored text must stay readable by DateTimeOffset.Parse.
 */
using Cenovka.CrossStack.Shared.DTO;
using mikonboard.shared.xapps;
using SQLite;
using System;
using System.Globalization;

namespace Cenovka.Model
{
    public class CollectableTaskFacingEntity
    {
        /// <summary>
        /// Holds the DTO's Id as text. Because it is the primary key, two rows cannot share the
        /// same Id, whatever batch they belong to.
        /// </summary>
        [PrimaryKey]
        [MaxLength(50)]
        public string? Id { get; set; } = null;

        [MaxLength(50)]
        public string? TaskDefinitionId { get; set; } = null;

        [MaxLength(50)]
        public string? AuditorBatchId { get; set; } = null;
        
        [MaxLength(50)]
        public string? ProjectFacingTypeId { get; set; }
        
        public string? ProjectFacingLocationId { get; set; }
        
        public string? ProjectAreaNameId { get; set; }

        public string? ProjectAreaIndexId { get; set; }

        public int? FacingWidth { get; set; }
        public int? FacingHeight { get; set; }
        public int? FacingDepth { get; set; }

        public double? CF_FacingShare { get; set; }

        public double? CF_FacingTopShare { get; set; }

        public int? CF_CountOfFacings { get; set; }

        public int? CF_TotalStock { get; set; }
        public string? CF_LocationMandatoryImageFileName { get; set; }
        
        /// <summary>
        /// Not a column itself: it reads and writes SerializedCreatedAt. A blank stored string
        /// reads as null, and text that cannot be parsed makes Parse throw.
        /// </summary>
        [Ignore]
        public DateTimeOffset? CF_CreatedAt { 
            get 
            {
                if(string.IsNullOrWhiteSpace(SerializedCreatedAt)) return null;
                return DateTimeOffset.Parse(SerializedCreatedAt, CultureInfo.InvariantCulture);
            }
            set => SerializedCreatedAt = value.ToSortableString();
        }

        /// <summary>
        /// Holds the text form of CF_CreatedAt, which has to fit within the 50-character column
        /// limit.
        /// </summary>
        [MaxLength(50)]
        public string? SerializedCreatedAt { get; set; }

        /// <summary>
        /// Works the same way as CF_CreatedAt, but over SerializedLastUpdatedAt.
        /// </summary>
        [Ignore]
        public DateTimeOffset? CF_LastUpdatedAt
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SerializedLastUpdatedAt)) return null;
                return DateTimeOffset.Parse(SerializedLastUpdatedAt, CultureInfo.InvariantCulture);
            }
            set => SerializedLastUpdatedAt = value.ToSortableString();
        }

        [MaxLength(50)]
        public string? SerializedLastUpdatedAt { get; set; }
        [MaxLength(50)]
        public string? CF_CreatedBy { get; set; }

        [MaxLength(50)]
        public string? CF_LastUpdatedBy { get; set; }

        /// <summary>
        /// Copies the DTO fields one to one. The task definition id and batch id come from the
        /// arguments, not from the DTO, and the timestamps pass through the converting setters.
        /// </summary>
        public static CollectableTaskFacingEntity FromDTO(Guid taskDefintionId, Guid batchId, CollectableTaskFacingDataDto dto)
        {
            return new CollectableTaskFacingEntity()
            {
                Id = dto.Id.ToString(),
                TaskDefinitionId = taskDefintionId.ToString(),
                AuditorBatchId = batchId.ToString(),
                ProjectFacingTypeId = dto.ProjectFacingTypeId.ToString(),
                ProjectFacingLocationId = dto.ProjectFacingLocationId.ToString(),
                ProjectAreaNameId = dto.ProjectAreaNameId.ToString(),
                ProjectAreaIndexId = dto.ProjectAreaIndexId.ToString(),
                FacingWidth = dto.FacingWidth,
                FacingHeight = dto.FacingHeight,
                FacingDepth = dto.FacingDepth,
                CF_FacingShare = dto.CF_FacingShare,
                CF_FacingTopShare = dto.CF_FacingTopShare,
                CF_CountOfFacings = dto.CF_CountOfFacings,
                CF_TotalStock = dto.CF_TotalStock,
                CF_LocationMandatoryImageFileName = dto.CF_LocationMandatoryImageFileName,
                CF_CreatedBy = dto.CF_CreatedBy,
                CF_LastUpdatedBy = dto.CF_LastUpdatedBy,
                CF_LastUpdatedAt = dto.CF_LastUpdatedAt,
                CF_CreatedAt = dto.CF_CreatedAt
            };
        }
    }
}
