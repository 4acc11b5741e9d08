/*
 * Creates a Characteristic9 row from a batch id and a label; the base ApplyDTO sets every column.
 */
using System;
using Cenovka.CrossStack.Shared.DTO;
using SQLite;

namespace Cenovka.Model
{
    public class Characteristic9Entity : CharachteristicBaseEntity
    {
        public static Characteristic9Entity FromDTO(Guid batchId, string label)
        {
            var x = new Characteristic9Entity();
            x.ApplyDTO(batchId, label);
            return x;
        }
    }
}
