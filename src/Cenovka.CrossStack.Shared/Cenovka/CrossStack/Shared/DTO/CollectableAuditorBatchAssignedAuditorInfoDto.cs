/*
 * Batch key, basket name and a nullable assigned auditor id, which can be left unset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.DTO
{
    public class CollectableAuditorBatchAssignedAuditorInfoDto
    {
        [Key]
        public Guid Id { get; set; }

        public Guid? AssignedAuditorId { get; set; }

        public string BasketName { get; set; }
    }
}
