/*
 * Creates a Characteristic2 row from a batch id and a label; the base ApplyDTO sets every column.
 */
using System;
using Cenovka.CrossStack.Shared.DTO;
using SQLite;

namespace Cenovka.Model
{
    public class Characteristic2Entity : CharachteristicBaseEntity
    {
        public static Characteristic2Entity FromDTO(Guid batchId, string label)
        {
            var x = new Characteristic2Entity();
            x.ApplyDTO(batchId, label);
            return x;
        }
    }
}
