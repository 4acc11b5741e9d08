/*
 * A package type dropdown row. FromDTO fills the shared id, label and batch fields through the
 * base ApplyDTO.
 */
using Cenovka.CrossStack.Shared.DTO;
using SQLite;
using System;

namespace Cenovka.Model
{
    public class PackageTypeEntity : DropdownCodeEntityBase
    {
        public static PackageTypeEntity FromDTO(Guid batchId, PackageTypeDto packageTypeDto)
        {
            var entity = new PackageTypeEntity();
            entity.ApplyDTO(batchId, packageTypeDto);
            return entity;
        }
    }
}
