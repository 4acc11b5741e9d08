/*
 * An auditor record keyed by Guid, with project name and last synced username capped at 50
 * characters and display name at 255.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.DTO
{
    public class AuditorInfoDto
    {
        [Key]
        public Guid Id { get; set; }

        [MaxLength(50)]
        public string ProjectName { get; set; }

        [MaxLength(255)]
        public string LastSyncedDisplayName { get; set; }

        [MaxLength(50)]
        public string LastSyncedUsername { get; set; }
    }
}
