/*
 * A product group row. FromDTO takes a plain label, not a DTO, and passes it with the batch id to
 * the base ApplyDTO.
 */
using Cenovka.CrossStack.Shared.DTO;
using SQLite;
using System;

namespace Cenovka.Model
{
    public class ProductGroupEntity : CharachteristicBaseEntity
    {
        public static ProductGroupEntity FromDTO(Guid batchId, string label)
        {
            var entity = new ProductGroupEntity();
            entity.ApplyDTO(batchId, label);
            return entity;
        }
    }
}
