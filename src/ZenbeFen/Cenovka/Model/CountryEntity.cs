/*
 * A country dropdown row. FromDTO fills the shared id, label and batch fields through ApplyDTO.
 */
using Cenovka.CrossStack.Shared.DTO;
using SQLite;
using System;

namespace Cenovka.Model
{
    public class CountryEntity : DropdownCodeEntityBase
    {
        public static CountryEntity FromDTO(Guid batchId, CountryDto countryDto)
        {
            var entity = new CountryEntity();
            entity.ApplyDTO(batchId, countryDto);
            return entity;
        }
    }
}
