/*
 * A quality code dropdown row. FromDTO fills the shared id, label and batch fields through the
 * base ApplyDTO.
 */
using Cenovka.CrossStack.Shared.DTO;
using SQLite;
using System;

namespace Cenovka.Model
{
    public class QualityCodeEntity : DropdownCodeEntityBase
    {
        public static QualityCodeEntity FromDTO(Guid batchId, QualityCodeDto qualityCodeDto)
        {
            var entity = new QualityCodeEntity();
            entity.ApplyDTO(batchId, qualityCodeDto);
            return entity;
        }
    }
}
