/*
 * A module row. FromDTO takes only a label, not a DTO, and passes it with the batch id to the base
 * ApplyDTO.
 */
using Cenovka.CrossStack.Shared.DTO;
using System;

namespace Cenovka.Model
{
    public class ModuleEntity : CharachteristicBaseEntity
    {
        public static ModuleEntity FromDTO(Guid batchId, string label)
        {
            var entity = new ModuleEntity();
            entity.ApplyDTO(batchId, label);
            return entity;
        }
    }
}
