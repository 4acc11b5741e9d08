/*
 * Gives an app HTTP client its connection details, read when each property is accessed. The auth
 * and resource server URLs come from the cluster utilities, and the access token comes from
 * settings.
 */
using Cenovka.Utilities;
using mikonboard.shared.xapps;

namespace ZenbeFen.Services
{
    public class ZenbeFenHttpClientConnectionInfo : IAppHttpClientConnectionInfo
    {
        private readonly ICenovkaClusterUtilities _cenovkaClusterUtilities;
        private readonly IZenbeFenSettings _zenbeFenSettings;
        public ZenbeFenHttpClientConnectionInfo(ICenovkaClusterUtilities cenovkaClusterUtilities, IZenbeFenSettings zenbeFenSettings)
        {

            _cenovkaClusterUtilities = cenovkaClusterUtilities;
            _zenbeFenSettings = zenbeFenSettings;
        }

        public string AuthServerBasicUrl => _cenovkaClusterUtilities.GetAssociatedClusterAuthServer();

        public string AppHttpClientResourceServerBasicUrl => _cenovkaClusterUtilities.GetClusterWebServer();

        /// <summary>
        /// Evaluated on every get and not cached here, so this always reflects whatever the
        /// settings return at that moment.
        /// </summary>
        public string ActiveUserResourceAccessToken => _zenbeFenSettings.ActiveUserResourceAccessToken;
    }
}
