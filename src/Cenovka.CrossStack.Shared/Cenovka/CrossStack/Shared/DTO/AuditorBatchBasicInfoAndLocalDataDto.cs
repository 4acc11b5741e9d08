/*
 * Carries one auditor batch's key, project link, store, project and basket names, server and
 * completion timestamps and an image upload flag, and builds a readable name from the names.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.DTO
{
    public class AuditorBatchBasicInfoAndLocalDataDto
    {
        [Key]
        public Guid Id { get; set; }

        public Guid ProjectId { get; set; }

        public string StoreName { get; set; }

        public string ProjectName { get; set; }

        public string BasketName { get; set; }

        public DateTimeOffset? ServerLastGeneratedOrUpdatedAt { get; set; }

        public DateTimeOffset? CF_CompletedAt { get; set; }

        public string CF_CompletedBy { get; set; }

        public bool EnableUploadImagesVia3G { get; set; }

        /// <summary>
        /// Tries the pairs in order, treating null, empty and whitespace as missing. BasketName
        /// "Milk" with StoreName "North" gives "Milk / North". With no basket, ProjectName and
        /// StoreName join the same way. A ProjectName without a StoreName gives "ProjectName / Id".
        /// Otherwise the result is the Id alone.
        /// </summary>
        public string GetFriendlyName()
        {
            if (!string.IsNullOrWhiteSpace(BasketName) && !string.IsNullOrWhiteSpace(StoreName))
                return BasketName + " / " + StoreName;
            else if (!string.IsNullOrWhiteSpace(ProjectName) && !string.IsNullOrWhiteSpace(StoreName))
                return ProjectName + " / " + StoreName;
            else if (!string.IsNullOrWhiteSpace(ProjectName))
                return $"{ProjectName} / {Id}";
            else
                return Id.ToString();
        }
    }
}
