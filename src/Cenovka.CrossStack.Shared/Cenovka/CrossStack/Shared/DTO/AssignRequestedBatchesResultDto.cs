using System;
using System.Collections.Generic;

namespace Cenovka.CrossStack.Shared.DTO
{
    /// <summary>
    /// Collects per-batch assignment outcomes; both collections keep each batch id only once.
    /// </summary>
    public class AssignRequestedBatchesResultDto
    {
        public Dictionary<Guid, string> FailedBatchErrors { get; } = new Dictionary<Guid, string>();

        public List<Guid> AssociatedBatches { get; } = new List<Guid>();

        /// <summary>
        /// Throws ArgumentException on a blank message; for a repeated batch id the first message
        /// is kept and later ones are ignored.
        /// </summary>
        public void AddMessageToTheDictionary(Guid batchId, string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                throw new ArgumentException($"Null or empty errorMessage for batchId={batchId}", nameof(errorMessage));
            }
            else if (!FailedBatchErrors.TryGetValue(batchId, out _))
            {
                //avoid duplicates in the result, this dictionary has to contain an error message only once
                FailedBatchErrors.Add(batchId, errorMessage);
            }
        }

        /// <summary>
        /// Uses a linear Contains check, so each addition costs time proportional to the list
        /// length.
        /// </summary>
        public void AddBatchIdToTheList(Guid batchId)
        {
            if (!AssociatedBatches.Contains(batchId))
            {
                //avoid duplicates in the result, this list shouldn't contain item more times
                AssociatedBatches.Add(batchId);
            }
        }
    }
}
