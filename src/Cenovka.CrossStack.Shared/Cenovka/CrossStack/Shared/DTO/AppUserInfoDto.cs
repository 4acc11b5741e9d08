/*
 * A user's id (the key), username, both at most 50 characters, and an automatic project assignment
 * flag.
 */
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.DTO
{
    public class AppUserInfoDto
    {
        [Key]
        [MaxLength(50)]
        public string UserId { get; set; }

        [MaxLength(50)]
        public string Username { get; set; }

        public bool EnableAutomaticProjectAssignment { get; set; }
    }
}
