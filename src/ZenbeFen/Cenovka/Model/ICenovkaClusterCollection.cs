using System.Collections.Generic;

namespace Cenovka.Model
{
    /// <summary>
    /// The server clusters the user can choose from.
    /// </summary>
    public interface ICenovkaClusterCollection
    {
        IEnumerable<CenovkaCluster> Items { get; }
    }
}
