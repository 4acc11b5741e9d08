/*
 * A project unit dropdown row. FromDTO fills the shared id, label and batch fields through the
 * base ApplyDTO.
 */
using Cenovka.CrossStack.Shared.DTO;
using System;

namespace Cenovka.Model
{
    public class ProjectUnitEntity : DropdownCodeEntityBase
    {
        public static ProjectUnitEntity FromDTO(Guid batchId, ProjectUnitDto projectUnitDto)
        {
            var entity = new ProjectUnitEntity();
            entity.ApplyDTO(batchId, projectUnitDto);
            return entity;
        }
    }
}
