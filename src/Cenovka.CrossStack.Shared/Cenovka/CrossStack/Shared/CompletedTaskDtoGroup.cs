/*
 * Wraps a list of completed task DTOs that starts empty and is filled in place, not replaced.
 */
using System.Collections.Generic;

using Cenovka.CrossStack.Shared.DTO;


namespace Cenovka.CrossStack.Shared
{
    public class CompletedTaskDtoGroup
    {
        public List<CollectableTaskDataDto> CompletedTasks { get; } = new List<CollectableTaskDataDto>();
    }
}
