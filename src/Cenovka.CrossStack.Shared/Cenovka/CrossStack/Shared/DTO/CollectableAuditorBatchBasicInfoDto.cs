/*
 * Keyed batch summary: a nullable assigned auditor, project id, basket name of at most 255
 * characters, and nullable server generation-or-update and first-download timestamps, where null
 * means unset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.DTO
{
    public class CollectableAuditorBatchBasicInfoDto
    {
        [Key]
        public Guid Id { get; set; }

        public Guid? AssignedAuditorId { get; set; }

        public Guid ProjectId { get; set; }

        [MaxLength(255)]
        public string BasketName { get; set; }

        public DateTimeOffset? ServerLastGeneratedOrUpdatedAt { get; set; }

        public DateTimeOffset? ServerFirstDownloadedByAuditorAt { get; set; }
    }
}
