using Cenovka.Model;
using Cenovka.Utilities;
using Cenovka.ViewModels;
using mikonboard.shared.xapps;

namespace ZenbeFen.Views;

/// <summary>
/// Lists the clusters to choose from. Tapping one associates it and closes the page; the opener
/// continues from the page's Disappearing event.
/// </summary>
public partial class ClusterChoicePage : ContentPage
{
    public ClusterChoicePage()
    {
        InitializeComponent();
        BindingContext = XAppsServiceLocator.ViewModelResolver.Resolve<CenovkaClusterViewModel>();
    }

    private async void ClusterListView_OnItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (e.Item is CenovkaCluster cluster)
        {
            XAppsServiceLocator.Resolve<ICenovkaClusterUtilities>().AssociateCluster(cluster.Name);
            await Navigation.PopAsync();
        }
    }
}
