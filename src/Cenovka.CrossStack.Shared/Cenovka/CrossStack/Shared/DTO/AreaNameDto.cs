/*
 * Dropdown code entry for an area name: Guid id, a label of at most 255 characters, and a hidden
 * flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.DTO
{
    public class AreaNameDto : IDropdownCodeDto
    {
        public Guid Id { get; set; }

        [StringLength(255)]
        public string EntryLabel { get; set; }

        public bool IsHidden { get; set; }
    }
}
