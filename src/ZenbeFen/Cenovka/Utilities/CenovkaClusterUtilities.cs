/*
 * Chooses which cluster the app is associated with, persists that choice in settings, and serves
 * the cluster's auth, web and redirect addresses. An association is made automatically on first
 * use when local data already exists (the default cluster) or when exactly one cluster is listed;
 * otherwise it is made explicitly by name. Each change clears the cached configuration and then
 * raises AssociatedClusterChanged. Four getters download the associated cluster's JSON
 * configuration once, synchronously, and reuse it until the next association change; the two
 * login-extension redirects are read from the cluster entry without any download. Settings are
 * read through IZenbeFenSettings and written through IZenbeFenSettingsSetter.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Cenovka.Model;
using mikonboard.shared.xapps;
using ZenbeFen;
using ZenbeFen.Services;
using Microsoft.AppCenter.Crashes;

namespace Cenovka.Utilities;

public class CenovkaClusterUtilities : ICenovkaClusterUtilities
{
    private readonly IZenbeFenSettings _zenbeFenSettings;
    private readonly ICenovkaClusterCollection _clusterCollection;
    private readonly ILocalAuditorBatchRepository _localAuditorBatchRepository;
    private readonly IZenbeFenSettingsSetter _zenbeFenSettingsSetter;
    /// <summary>
    /// Holds the cached configuration. Null means it is not loaded yet, or was cleared by
    /// RaiseAssociatedClusterChanged or by a failed download.
    /// </summary>
    private CenovkaClusterConfiguration _cenovkaClusterConfiguration;
    public event EventHandler<EventArgs> AssociatedClusterChanged;

    public CenovkaClusterUtilities(IZenbeFenSettings zenbeFenSettings, ICenovkaClusterCollection clusterCollection,
        ILocalAuditorBatchRepository localAuditorBatchRepository, IZenbeFenSettingsSetter zenbeFenSettingsSetter)
    {
        _zenbeFenSettings = zenbeFenSettings;
        _clusterCollection = clusterCollection;
        _localAuditorBatchRepository = localAuditorBatchRepository;
        _zenbeFenSettingsSetter = zenbeFenSettingsSetter;
    }

    /// <summary>
    /// Indicates the app was associated with some cluster already
    /// </summary>
    /// <returns></returns>
    public bool WasAssociated
    {
        // A name that is only whitespace counts as not associated, the same test the association
        // and verification methods use.
        get => !string.IsNullOrWhiteSpace(_zenbeFenSettings.AssociatedCenovkaCluster);
    }

    /// <summary>
    /// Returns true when a cluster is or becomes associated, and false when several clusters are
    /// listed and one must be picked through AssociateCluster. It throws when the list is empty.
    /// The checks run in order: existing association, then local data, then cluster count.
    /// </summary>
    public async Task<bool> CheckAndAssociateClusterIfDataAvailableAsync()
    {
        if (!string.IsNullOrWhiteSpace(_zenbeFenSettings.AssociatedCenovkaCluster))
            return true;

        if (await _localAuditorBatchRepository.CheckAnyLocalDataAlreadyAvailableAsync())
        {
            // When local data exists, the default cluster is chosen however many clusters are
            // listed.
            _zenbeFenSettingsSetter.AssociatedCenovkaCluster = CenovkaCluster.Default.Name;
            this.RaiseAssociatedClusterChanged();
            return true;
        }

        if (!_clusterCollection.Items.Any())
        {
            throw new InvalidOperationException("There is no available cluster - unable to continue");
        }
        else if (_clusterCollection.Items.Count() == 1)
        {
            // A single listed cluster is chosen without asking. For example, a list [A] associates
            // A, while a list [A, B] falls through to false.
            _zenbeFenSettingsSetter.AssociatedCenovkaCluster = _clusterCollection.Items.First().Name;
            this.RaiseAssociatedClusterChanged();
            return true;
        }

        return false;
    }

    public void AssociateCluster(string name)
    {
        // Null and blank names fail separately: null gives ArgumentNullException, and '' or ' '
        // gives ArgumentException.
        if (name == null)
            throw new ArgumentNullException(nameof(name));
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException(@"Value cannot be null or whitespace.", nameof(name));

        if (_clusterCollection.Items == null)
        {
            throw new InvalidOperationException($"No clusters found");
        }

        // Names are matched exactly and case-sensitively. The error message lists every known name
        // to show the mismatch.
        var found = _clusterCollection.Items.FirstOrDefault(a => a.Name == name);
        if (found == null)
        {
            throw new InvalidOperationException(
                $"Unable to choose cluster {name} - It does not exists in the list of clusters [{string.Join(",", _clusterCollection.Items.Select(a => a.Name))}]");
        }

        // Persists the choice, then the raise method clears the cached configuration before
        // notifying handlers.
        this._zenbeFenSettingsSetter.AssociatedCenovkaCluster = found.Name;
        this.RaiseAssociatedClusterChanged();
    }

    /// <summary>
    /// Throws rather than returning null, both when no name is stored and when the stored name is
    /// no longer in the cluster list.
    /// </summary>
    public CenovkaCluster GetVerifiedAssociateCenovkaCluster()
    {
        var name = _zenbeFenSettings.AssociatedCenovkaCluster;
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new InvalidOperationException($"AssociatedCenovkaCluster is not set");
        }


        var found = _clusterCollection.Items.FirstOrDefault(a => a.Name == name);
        if (found == null)
        {
            throw new InvalidOperationException($"Unable to find cluster {name}.");
        }

        return found;
    }

    /// <summary>
    /// Loads the configuration at most once per association. The download waits on .Result, so it
    /// blocks the calling thread until the request completes.
    /// </summary>
    private void EnsureClusterConfigurationLoaded()
    {
        try
        {
            // The configuration is cached until the associated cluster changes.
            if (this._cenovkaClusterConfiguration != null) return;

            // Requests gzip explicitly, and the handler decompresses the response before it is
            // read as a string.
            var httpHandler = new HttpClientHandler()
            {
                AutomaticDecompression = DecompressionMethods.GZip
            };

            var httpClient = new HttpClient(httpHandler);
            httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));

            var cluster = GetVerifiedAssociateCenovkaCluster();
            var configFileUrl = cluster != null ? cluster.ConfigFileUrl : CenovkaCluster.Default.ConfigFileUrl;
            // The setting CENOVKA_CLUSTER_CONFIG_HOST takes the download to another host; the
            // file's path stays.
            var configHost = Environment.GetEnvironmentVariable("CENOVKA_CLUSTER_CONFIG_HOST");
            if (!string.IsNullOrEmpty(configHost))
                configFileUrl = new Uri(new Uri(configHost), new Uri(configFileUrl).AbsolutePath).ToString();
            var stringConfig = httpClient.GetStringAsync(configFileUrl).Result;


            this._cenovkaClusterConfiguration = JsonConvert.DeserializeObject<CenovkaClusterConfiguration>(stringConfig);
        }
        catch (Exception exc)
        {
            // Any failure, including a missing association, clears the cache and is rethrown as
            // InvalidDomainOperationException with the original as inner exception, so the next
            // call tries the download again.
            this._cenovkaClusterConfiguration = null;
            throw new InvalidDomainOperationException($"Unable to get file from Azure storage. Please try again later. Technical details: {exc.GetFullMessage(" :>: ")}", exc);
        }
    }


    public string GetAssociatedClusterAuthServer()
    {
        EnsureClusterConfigurationLoaded();
        // Precondition: a cluster must be associated, otherwise the loader throws.
        return this._cenovkaClusterConfiguration.AuthServerBaseUrl;
    }

    public string GetClusterWebServer()
    {
        EnsureClusterConfigurationLoaded();
        return this._cenovkaClusterConfiguration.WebPortalServerBaseUrl;
    }

    public string GetClusterCenovkaLocalAppOidcRedirectForWebView()
    {
        EnsureClusterConfigurationLoaded();
        return this._cenovkaClusterConfiguration.CenovkaLocalAppOidcRedirectForWebView;
    }

    public string GetClusterCenovkaLocalAppLogoutOidcRedirectForWebView()
    {
        EnsureClusterConfigurationLoaded();
        return this._cenovkaClusterConfiguration.CenovkaLocalAppLogoutOidcRedirectForWebView;
    }

    /// <summary>
    /// Read from the cluster list entry, so it does not depend on the configuration file or its
    /// download.
    /// </summary>
    public string GetClusterCenovkaLocalAppOidcRedirectForLoginExtension()
    {
        var found = GetVerifiedAssociateCenovkaCluster();
        return found.CenovkaLocalAppOidcRedirectForLoginExtension;
    }

    public string GetClusterCenovkaLocalAppLogoutOidcRedirectForLoginExtension()
    {
        var found = GetVerifiedAssociateCenovkaCluster();
        return found.CenovkaLocalAppLogoutOidcRedirectForLoginExtension;
    }

    protected virtual void RaiseAssociatedClusterChanged()
    {
        // The cache is cleared before handlers run, so a handler that reads cluster addresses
        // triggers a fresh download for the new cluster.
        this._cenovkaClusterConfiguration = null;
        this.AssociatedClusterChanged?.Invoke(this, EventArgs.Empty);
    }
}
