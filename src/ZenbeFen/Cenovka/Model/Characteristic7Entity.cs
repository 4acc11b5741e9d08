/*
 * Creates a Characteristic7 row from a batch id and a label; the base ApplyDTO sets every column.
 */
using System;
using Cenovka.CrossStack.Shared.DTO;
using SQLite;

namespace Cenovka.Model
{
    public class Characteristic7Entity : CharachteristicBaseEntity
    {
        public static Characteristic7Entity FromDTO(Guid batchId, string label)
        {
            var x = new Characteristic7Entity();
            x.ApplyDTO(batchId, label);
            return x;
        }
    }
}
