/*
 * A SQLite row that links a user id to an auditor batch id, keyed by an auto-incremented integer.
 */
using SQLite;

namespace Cenovka.Model
{
    
    public class UserBatchAssociationEntity
    {
        [PrimaryKey, AutoIncrement()]
        public int Id { get; set; }

        [MaxLength(50)]
        public string? UserId { get; set; } = null;

        [MaxLength(50)]
        public string? AuditorBatchId { get; set; } = null;
    }
}
