/*
 * Contract for a dropdown code entry: a Guid identity and a text label.
 */
using System;

namespace Cenovka.CrossStack.Shared.DTO
{
    public interface IDropdownCodeBaseDto
    {
        Guid Id { get; set; }
        string EntryLabel { get; set; }
    }
}
