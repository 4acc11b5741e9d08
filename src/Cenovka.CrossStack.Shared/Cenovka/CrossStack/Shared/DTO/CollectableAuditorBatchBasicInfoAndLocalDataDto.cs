/*
 * Keyed batch record with its project id, a nullable server generated-or-updated time, a nullable
 * completion time and a CF_CompletedBy string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.DTO
{
    public class CollectableAuditorBatchBasicInfoAndLocalDataDto
    {
        [Key]
        public Guid Id { get; set; }

        public Guid ProjectId { get; set; }

        public DateTimeOffset? ServerLastGeneratedOrUpdatedAt { get; set; }

        public DateTimeOffset? CF_CompletedAt { get; set; }

        public string CF_CompletedBy { get; set; }
    }
}
