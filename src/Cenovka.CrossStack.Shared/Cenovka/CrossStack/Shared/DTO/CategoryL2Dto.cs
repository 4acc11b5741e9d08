/*
 * Second-level category dropdown entry: Guid id, a label of at most 255 characters, an
 * L1CategoryId Guid, and a hidden flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.DTO
{
    public class CategoryL2Dto : IDropdownCodeBaseDto
    {
        public Guid Id { get; set; }

        [StringLength(255)]
        public string EntryLabel { get; set; }

        public Guid L1CategoryId { get; set; }

        public bool IsHidden { get; set; }
    }
}
