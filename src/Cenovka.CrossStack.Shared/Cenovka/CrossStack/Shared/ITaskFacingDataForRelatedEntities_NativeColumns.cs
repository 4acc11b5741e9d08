/*
 * Foreign keys and creation and update stamps for facing data.
 */
using System;

namespace Cenovka.CrossStack.Shared
{
    public interface ITaskFacingDataForRelatedEntities_NativeColumns
    {
        #region ForeignKey Ids
        /// <summary>
        /// The only non-nullable key, so it always holds a Guid, Guid.Empty if never set.
        /// </summary>
        Guid ProjectFacingTypeId { get; set; }
        Guid? ProjectFacingLocationId { get; set; }
        Guid? ProjectAreaNameId { get; set; }
        Guid? ProjectAreaIndexId { get; set; }
        #endregion

        /// <summary>
        /// DateTimeOffset keeps the offset with each instant; the by fields are plain strings.
        /// </summary>
        DateTimeOffset? CF_LastUpdatedAt { get; set; }
        DateTimeOffset? CF_CreatedAt { get; set; }
        string CF_CreatedBy { get; set; }
        string CF_LastUpdatedBy { get; set; }
    }
}
