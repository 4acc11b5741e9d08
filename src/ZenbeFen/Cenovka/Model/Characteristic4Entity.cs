/*
 * Creates a Characteristic4 row from a batch id and a label; the base ApplyDTO sets every column.
 */
using System;
using Cenovka.CrossStack.Shared.DTO;
using SQLite;

namespace Cenovka.Model
{
    public class Characteristic4Entity : CharachteristicBaseEntity
    {
        public static Characteristic4Entity FromDTO(Guid batchId, string label)
        {
            var x = new Characteristic4Entity();
            x.ApplyDTO(batchId, label);
            return x;
        }
    }
}
