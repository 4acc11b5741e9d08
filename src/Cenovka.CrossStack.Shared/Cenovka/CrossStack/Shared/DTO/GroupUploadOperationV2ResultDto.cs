/*
 * Collects the outcome of a group task upload: new and updated tasks that were confirmed, new or
 * existing tasks the server ignored, and error and warning texts grouped under a task key. Errors
 * and warnings go through AddMessageWithTaskIdOrLocalDbId. It takes the key from the task's Id, or
 * else from its LocalDbId, or else uses the [MISSING_ID] marker, and it can also record the task
 * as ignored. Every collection is get-only and starts empty, so callers only add to it.
 */
using System;
using System.Collections.Generic;

namespace Cenovka.CrossStack.Shared.DTO;

public class GroupUploadOperationV2ResultDto
{
    public List<FreeItemDto> ConfirmedNewFreeTasks { get; } = new();

    public HashSet<Guid> ConfirmedUpdatedTasks { get; } = new();

    public List<IgnoredFreeItemDto> NewFreeTasksIgnoredOnTheServer { get; } = new();

    public HashSet<Guid> ExistingTasksIgnoredOnServer { get; } = new();

    /// <summary>
    /// Maps each task key to all messages added for it, in the order they were added.
    /// </summary>
    public Dictionary<string, List<string>> Errors { get; } = new();

    public Dictionary<string, List<string>> Warnings { get; } = new();

    /// <summary>
    /// Shared key for tasks that have neither a non-empty Id nor a LocalDbId, so all of their
    /// messages gather under one entry.
    /// </summary>
    public const string CN_MissingLocalDbIdOrTaskId = "[MISSING_ID]";

    public override string ToString()
    {
        // The counts are dictionary keys, not messages. For example, 2 error keys, 0 warnings, 5
        // updated, 1 new, 0 and 3 ignored give "[E: 2, W: 0, Upd:5+1, Ign: 0  + 3 ]".
        return $"[E: {Errors?.Count}, W: {Warnings?.Count}, Upd:{ConfirmedUpdatedTasks.Count}+{ConfirmedNewFreeTasks?.Count}, Ign: {NewFreeTasksIgnoredOnTheServer?.Count}  + {ExistingTasksIgnoredOnServer?.Count} ]";
    }

    // Private method to add an error to the dictionary
    private void AddErrorWithTaskId(string localDbIdOrTaskId, string errorMessage)
    {
        if (string.IsNullOrWhiteSpace(localDbIdOrTaskId))
        {
            throw new ArgumentException("Null or empty localDbIdOrTaskId", nameof(localDbIdOrTaskId));
        }

        if (string.IsNullOrWhiteSpace(errorMessage))
        {
            throw new ArgumentException($"Null or empty errorMessage for localDbIdOrTaskId={localDbIdOrTaskId}", nameof(errorMessage));
        }

        // Try to get the error list for the localDbIdOrTaskId (either by LocalDbId or TaskId), or create a new one
        if (!Errors.TryGetValue(localDbIdOrTaskId, out var errorList))
        {
            errorList = new List<string>();
            Errors.Add(localDbIdOrTaskId, errorList);
        }

        // Add the error message to the list
        errorList.Add(errorMessage);
    }

    // Method to add an error with either TaskId or LocalDbId
    public void AddErrorWithTaskIdOrLocalDbId(CollectableTaskDataDto taskData, bool addToIgnored, string errorMessage)
    {
        // Routes the message into Errors; when addToIgnored is true, the task is also listed as
        // ignored.
        AddMessageWithTaskIdOrLocalDbId(taskData, addToIgnored, errorMessage, Errors);
    }

    /// <summary>
    /// Appends a message under a key and creates the list on first use. Two calls with the key
    /// "abc" leave one entry holding both messages, duplicates included. A blank key or message
    /// throws before anything changes.
    /// </summary>
    protected void AddMessageToTargetDictionary(
        string localDbIdOrTaskId, string errorMessage,
        Dictionary<string, List<string>> targetDictionary
        )
    {
        if (string.IsNullOrWhiteSpace(localDbIdOrTaskId))
        {
            throw new ArgumentException("Null or empty localDbIdOrTaskId", nameof(localDbIdOrTaskId));
        }

        if (string.IsNullOrWhiteSpace(errorMessage))
        {
            throw new ArgumentException($"Null or empty errorMessage for localDbIdOrTaskId={localDbIdOrTaskId}", nameof(errorMessage));
        }

        // Try to get the error list for the localDbIdOrTaskId (either by LocalDbId or TaskId), or create a new one
        if (!targetDictionary.TryGetValue(localDbIdOrTaskId, out var errorList))
        {
            errorList = new List<string>();
            targetDictionary.Add(localDbIdOrTaskId, errorList);
        }

        // Add the error message to the list
        errorList.Add(errorMessage);
    }


    // Method to add a message with either TaskId or LocalDbId
    protected void AddMessageWithTaskIdOrLocalDbId(CollectableTaskDataDto taskData, bool addToIgnored, string errorMessage, Dictionary<string, List<string>> targetDictionary)
    {
        // Bad arguments are rejected first, so a call that throws never adds an ignored entry.
        if (taskData == null) throw new ArgumentNullException(nameof(taskData));
        if (targetDictionary == null) throw new ArgumentNullException(nameof(targetDictionary));
        if(string.IsNullOrWhiteSpace(errorMessage)) throw new ArgumentException("Value cannot be null or whitespace.", nameof(errorMessage));
        
        // A non-empty Id takes priority over LocalDbId, and the task is then treated as existing:
        // it goes into the Guid set and its messages use Id.ToString() as the key.
        if (taskData.Id != Guid.Empty)
        {
            // The HashSet drops repeats, so a task reported twice is listed as ignored only once.
            if (addToIgnored) ExistingTasksIgnoredOnServer.Add(taskData.Id);

            AddMessageToTargetDictionary(taskData.Id.ToString(), $"Task {taskData.Id} : {errorMessage}", targetDictionary);
        }
        else if (!string.IsNullOrWhiteSpace(taskData.LocalDbId))
        {
            // ServerTaskId is still copied from Id, even though the Id branch was not taken.
            if (addToIgnored) NewFreeTasksIgnoredOnTheServer.Add( new IgnoredFreeItemDto() { LocalDbId = taskData.LocalDbId, ServerTaskId = taskData.Id} );

            AddMessageToTargetDictionary(taskData.LocalDbId, $"Task {taskData.Id} : {errorMessage}", targetDictionary);
        }
        else if (taskData.CF_CreatedByAuditorAppTaskGuid is not null)
        {
            if (addToIgnored) NewFreeTasksIgnoredOnTheServer.Add( new IgnoredFreeItemDto() { LocalDbId = taskData.LocalDbId, ServerTaskId = taskData.Id} );

            AddMessageToTargetDictionary(CN_MissingLocalDbIdOrTaskId, $"Task {CN_MissingLocalDbIdOrTaskId} ({taskData.CF_CreatedByAuditorAppTaskGuid}) : {errorMessage}", targetDictionary);
        }
        else
        {
            // In this last case the marker string itself is stored as the ignored entry's
            // LocalDbId.
            if (addToIgnored) NewFreeTasksIgnoredOnTheServer.Add( new IgnoredFreeItemDto() { LocalDbId = CN_MissingLocalDbIdOrTaskId, ServerTaskId = taskData.Id} );

            // The literal text matches the marker, for example "Task [MISSING_ID]  : timeout",
            // with two spaces.
            AddMessageToTargetDictionary(CN_MissingLocalDbIdOrTaskId, "Task [MISSING_ID]  : " + errorMessage, targetDictionary);
        }
    }


    // Method to add a warning with either TaskId or LocalDbId
    public void AddWarningWithTaskIdOrLocalDbId(CollectableTaskDataDto taskData, string errorMessage)
    {
        // Warnings never mark a task as ignored, because addToIgnored is fixed to false here.
        AddMessageWithTaskIdOrLocalDbId(taskData, false, errorMessage, Warnings);
    }
}
