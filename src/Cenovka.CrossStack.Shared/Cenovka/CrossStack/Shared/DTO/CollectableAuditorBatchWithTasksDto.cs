using System.Collections.Generic;

namespace Cenovka.CrossStack.Shared.DTO
{
    /// <summary>
    /// IMPORTANT - USE ONLY WHERE THERE IS A NEED TO PICK ALL THE TASKS NOW - DO NOT USE IT WHERE THE CLIENT WANTS TO DOWNLOAD TASKS JUST IN SEVERAL BATCHES...
    /// IN THAT CASE USE <see cref="CollectableAuditorBatchWithoutTasksDto"/> AND DOWNLOAD THE TASKS SEPERATELY...
    /// </summary>
    public class CollectableAuditorBatchWithTasksDto : CollectableAuditorBatchWithoutTasksDto
    {
        /// <summary>
        /// Carries every task of the batch in one payload, so its size grows with the task count;
        /// null or empty means no tasks were sent in this call.
        /// </summary>
        public List<CollectableTaskDto> CollectableTaskDtos { get; set; }
    }
}
