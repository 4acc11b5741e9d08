/*
 * Dropdown code entry for an area index: Guid id, a label of at most 5 characters, and a hidden
 * flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.DTO
{
    public class AreaIndexDto : IDropdownCodeDto
    {
        public Guid Id { get; set; }

        [StringLength(5)]
        public string EntryLabel { get; set; }

        public bool IsHidden { get; set; }
    }
}
