/*
 * Wraps a list of skipped task DTOs that starts empty and is filled in place, not replaced.
 */
using System.Collections.Generic;

using Cenovka.CrossStack.Shared.DTO;


namespace Cenovka.CrossStack.Shared
{
    public class SkippedTaskDtoGroup
    {
        public List<SkippedTaskDto> SkippedTasks { get; } = new List<SkippedTaskDto>();
    }
}
