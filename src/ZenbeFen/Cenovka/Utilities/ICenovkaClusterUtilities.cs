using Cenovka.Model;

namespace Cenovka.Utilities;

/// <summary>
/// Which server cluster the app is associated with, and that cluster's addresses.
/// </summary>
public interface ICenovkaClusterUtilities
{
    event EventHandler<EventArgs> AssociatedClusterChanged;

    bool WasAssociated { get; }

    /// <summary>
    /// True when a cluster is (or has just been) associated; false when the user has to choose one.
    /// </summary>
    Task<bool> CheckAndAssociateClusterIfDataAvailableAsync();

    void AssociateCluster(string name);

    CenovkaCluster GetVerifiedAssociateCenovkaCluster();

    string GetAssociatedClusterAuthServer();

    string GetClusterWebServer();

    string GetClusterCenovkaLocalAppOidcRedirectForWebView();

    string GetClusterCenovkaLocalAppLogoutOidcRedirectForWebView();

    string GetClusterCenovkaLocalAppOidcRedirectForLoginExtension();

    string GetClusterCenovkaLocalAppLogoutOidcRedirectForLoginExtension();
}
