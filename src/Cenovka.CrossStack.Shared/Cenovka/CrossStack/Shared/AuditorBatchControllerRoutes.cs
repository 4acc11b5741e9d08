/*
 * Holds the relative route strings for one batch-and-task API and builds filled-in request paths
 * from them. Route templates carry {projectId}, {auditorId}, {batchId}, {taskId} or
 * {latestChangeTimestamp} placeholders. Each Get helper puts ControllerPrefix and a slash in front
 * of a template, then swaps in each placeholder it handles by plain text replacement. Suffix
 * constants have no placeholders and are only joined to the prefix. Every member is static or
 * const, so there is no shared state and no call order to keep.
 */
using System;

namespace Cenovka.CrossStack.Shared
{
    /// <summary>
    /// Const members are copied into callers at compile time, so a changed route string reaches
    /// another assembly only when that assembly is rebuilt.
    /// </summary>
    public class AuditorBatchControllerRoutes
    {
        /// <summary>
        /// Base segment for every helper below; the resulting paths have no leading slash, so they
        /// stay relative.
        /// </summary>
        public const string ControllerPrefix = "api/v1/auditor-batches";


        /// <summary>
        /// Placeholders in braces are matched by exact, case-sensitive text in the helpers' Replace
        /// calls, so renaming one here needs the same rename in those calls.
        /// </summary>
        public const string UpdateBatchLocalDataRouteTemplate =
            "prj/{projectId}/upload/auditor-data/{auditorId}/batch/{batchId}";

        public const string UploadNewTaskRouteTemplate =
            "prj/{projectId}/upload/auditor-data/{auditorId}/batch/{batchId}/new-task";

        [Obsolete("The endpoint for 1 task update is obsolete and not used anymore")]
        public const string UploadTaskRouteTemplate = "prj/{projectId}/upload/batch/{batchId}/task/{taskId}";

        [Obsolete("The endpoint for UpdateLocallySkippedItemsRouteTemplate V1 is obsolete and not used anymore")]
        public const string UpdateLocallySkippedItemsRouteTemplate = "prj/{projectId}/upload/batch/{batchId}/skipped-task";

        public const string ConfirmBatchDownloadedRouteTemplate =
            "prj/{projectId}/upload/auditor-data/{auditorId}/batch/{batchId}/confirm-batch-downloaded";

        public const string RecalculateCountOfTaksTrigger = "prj/recalculate-count-of-taks-trigger";

        public const string GroupUploadForSkippedTasksV2RouteTemplate =
            "prj/{projectId}/upload/batch/{batchId}/group-upload-v2/skipped-tasks";

        public const string GroupUploadForFulfilIedTasksV2RouteTemplate =
            "prj/{projectId}/upload/batch/{batchId}/group-upload-v2/fulfilled-tasks";

        public const string GetBatchWithTasksRouteTemplate =
            "prj/{projectId}/auditor/{auditorId}/batch/{batchId}/with-tasks";

        public const string GetBatchWithoutTasksRouteTemplate =
            "prj/{projectId}/auditor/{auditorId}/batch/{batchId}/without-tasks";

        /// <summary>
        /// Suffix constants carry no placeholders and are appended to ControllerPrefix unchanged.
        /// </summary>
        public const string GetActiveOrAlreadyDownloadedBatchesByDeviceForCurrentUserSuffix = "active-or-downloaded-by-device";
        public const string GetActiveOrAlreadyDownloadedBatchesForCurrentUserSuffix = "active-or-downloaded";
        public const string GetUploadDataBasicInfoDtoForUserSuffix = "upload-info";
        public const string GetAppUserInfoSuffix = "auditor-info";

        /// <summary>
        /// GetUriForGetTasksWithTimestampChangeAfter fills the timestamp segment with a compact UTC
        /// string rather than the default DateTimeOffset text, which keeps spaces, colons and plus
        /// signs out of the path.
        /// </summary>
        public const string GetTasksWithTimestampChangeAfterFormatString =
            "prj/{projectId}/auditor/{auditorId}/batch/{batchId}/changed-after/{latestChangeTimestamp}";

        public const string GetUploadMediaInfoSuffix = "upload-media/upload-info";
        public const string GetUploadLogInfoSuffix = "upload-logs/upload-info";

        public const string AssignBatchToTheAuditor = "assign-requested-batch";


        public static string GetActiveOrAlreadyDownloadedBatchesForCurrentUserRoute() =>
            $"{ControllerPrefix}/{GetActiveOrAlreadyDownloadedBatchesByDeviceForCurrentUserSuffix}";

        public static string GetUploadDataBasicInfoDtoForUserRoute() =>
            $"{ControllerPrefix}/{GetUploadDataBasicInfoDtoForUserSuffix}";

        public static string GetUploadMediaInfoRoute() =>
            $"{ControllerPrefix}/{GetUploadMediaInfoSuffix}";

        public static string GetAppUserInfoRoute() =>
            $"{ControllerPrefix}/{GetAppUserInfoSuffix}";

        /// <summary>
        /// Guid.ToString() yields the hyphenated 36-character form, and each Replace substitutes
        /// every occurrence of its placeholder, so the result is the prefix, the literal segments
        /// and the three Guid values.
        /// </summary>
        public static string GetUriPartForGetBatchWithTasks(Guid projectId, Guid auditorId, Guid batchId) =>
            $"{ControllerPrefix}/{GetBatchWithTasksRouteTemplate}"
                .Replace("{projectId}", projectId.ToString())
                .Replace("{auditorId}", auditorId.ToString())
                .Replace("{batchId}", batchId.ToString());

        public static string GetUriPartForGetBatchWithoutTasks(Guid projectId, Guid auditorId, Guid batchId) =>
           $"{ControllerPrefix}/{GetBatchWithoutTasksRouteTemplate}"
               .Replace("{projectId}", projectId.ToString())
               .Replace("{auditorId}", auditorId.ToString())
               .Replace("{batchId}", batchId.ToString());

        public static string GetUriPartForConfirmBatchDownloadedRouteTemplate(Guid projectId, Guid auditorId, Guid batchId) =>
            $"{ControllerPrefix}/{ConfirmBatchDownloadedRouteTemplate}"
                .Replace("{projectId}", projectId.ToString())
                .Replace("{auditorId}", auditorId.ToString())
                .Replace("{batchId}", batchId.ToString());

        public static string GetUriForUploadBatch(Guid projectId, Guid batchId) =>
            $"{ControllerPrefix}/{UpdateBatchLocalDataRouteTemplate}"
                .Replace("{projectId}", projectId.ToString())
                .Replace("{batchId}", batchId.ToString());

        [Obsolete("The endpoint for 1 task update is obsolete and not used anymore")]
        public static string GetUriForUploadTask(Guid projectId, Guid batchId, Guid taskId) =>
            $"{ControllerPrefix}/{UploadTaskRouteTemplate}"
                .Replace("{projectId}", projectId.ToString())
                .Replace("{batchId}", batchId.ToString())
                .Replace("{taskId}", taskId.ToString());

        /// <summary>
        /// This endpoint shoud be removed soon
        /// </summary>
        [Obsolete("This endpoint should be removed soon")]
        public static string GetUriForUpdateLocallySkippedItems(Guid projectId, Guid batchId) =>
            $"{ControllerPrefix}/{UpdateLocallySkippedItemsRouteTemplate}"
                .Replace("{projectId}", projectId.ToString())
                .Replace("{batchId}", batchId.ToString());

        /// <summary>
        /// Replaces only {projectId} and {batchId}, the two placeholders in this template.
        /// </summary>
        public static string GetGroupUploadForSkippedTasksV2Route(Guid projectId, Guid batchId) =>
            $"{ControllerPrefix}/{GroupUploadForSkippedTasksV2RouteTemplate}"
                .Replace("{projectId}", projectId.ToString())
                .Replace("{batchId}", batchId.ToString());

        public static string GetGroupUploadForFulfilIedTasksV2Route(Guid projectId, Guid batchId) =>
            $"{ControllerPrefix}/{GroupUploadForFulfilIedTasksV2RouteTemplate}"
                .Replace("{projectId}", projectId.ToString())
                .Replace("{batchId}", batchId.ToString());

        public static string GetUriForUploadNewTask(Guid projectId, Guid batchId) =>
            $"{ControllerPrefix}/{UploadNewTaskRouteTemplate}"
                .Replace("{projectId}", projectId.ToString())
                .Replace("{batchId}", batchId.ToString());

        /// <summary>
        /// Builds the path for tasks changed after a given instant; the instant is normalised
        /// before formatting, so the same moment given in any offset yields the same path.
        /// </summary>
        public static string GetUriForGetTasksWithTimestampChangeAfter(
            Guid projectId, Guid auditorId, Guid batchId, DateTimeOffset latestChangeTimestamp)
        {
            // ToUniversalTime shifts the value to offset zero. The custom format then writes year,
            // month and day, a literal T, hours, minutes and seconds, seven fractional digits
            // (full tick precision) and a literal Z. For example, one minute past midnight UTC
            // becomes the date digits followed by T0001000000000Z.
            var latestChangeTimestampString = latestChangeTimestamp.ToUniversalTime().ToString("yyyyMMddTHHmmssfffffffZ");

            return $"{ControllerPrefix}/{GetTasksWithTimestampChangeAfterFormatString}"
                .Replace("{projectId}", projectId.ToString())
                .Replace("{auditorId}", auditorId.ToString())
                .Replace("{batchId}", batchId.ToString())
                .Replace("{latestChangeTimestamp}", latestChangeTimestampString);
        }

        /// <summary>
        /// Fixed path with no placeholders, built from AssignBatchToTheAuditor.
        /// </summary>
        public static string GetUriForRequestingBatchAssignmemnt() => $"{ControllerPrefix}/{AssignBatchToTheAuditor}";

        public static string GetUriForRecalculateCountOfTaksTrigger() => $"{ControllerPrefix}/{RecalculateCountOfTaksTrigger}";

    }


}
