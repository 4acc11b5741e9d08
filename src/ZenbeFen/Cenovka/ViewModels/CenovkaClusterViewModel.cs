/*
 * Exposes the cluster collection's items, read once in the constructor, with no change
 * notification.
 */
using Cenovka.Model;
using mikonboard.shared.xapps;

namespace Cenovka.ViewModels
{
    public class CenovkaClusterViewModel: ViewModelBase
    {
        private readonly ICenovkaClusterCollection _clusterCollection;
        public IEnumerable<CenovkaCluster>? CenovkaClusters { get; set; }

        public CenovkaClusterViewModel(ICenovkaClusterCollection clusterCollection)
        {
            _clusterCollection = clusterCollection;
            this.CenovkaClusters = _clusterCollection.Items;
        }
    }
}
