/*
 * Exposes the selectable cluster list, which holds only the static ReleaseEurope and
 * ReleaseSouthEastAsia instances.
 */
using System.Collections.Generic;
using Cenovka.Model;

namespace Cenovka.Model
{
    public class CenovkaClusterCollection : ICenovkaClusterCollection
    {
        public IEnumerable<CenovkaCluster> Items { get; } = new List<CenovkaCluster>()
        {
            CenovkaCluster.ReleaseEurope,
            CenovkaCluster.ReleaseSouthEastAsia
        };
    }
}
