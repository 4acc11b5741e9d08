// A stand-in for the app maker's framework (mikonboard.shared.xapps / dalvetec.shared.xapps), written from
// its callers in src/ZenbeFen: typed settings of the signed-in user over a store the app supplies
// (ZenbeFenSettings overrides the four ...Internal methods), and the active user's name read from them.
using System.ComponentModel;
using System.Globalization;
using mikonboard.shared.xapps;

namespace mikonboard.shared.xapps
{
    /// <summary>The signed-in user's values; the app's own settings interfaces can extend it.</summary>
    public interface IAppSettingsBase : INotifyPropertyChanged
    {
        string ActiveUserId { get; set; }
        string ActiveUsername { get; set; }
        string ActiveUserIdentityToken { get; set; }
        string ActiveUserResourceAccessToken { get; set; }
        string ActiveUserResourceRefreshToken { get; set; }
        DateTimeOffset? ActiveUserLastUpdateInternalTimestamp { get; set; }
        bool IsLoggedIn { get; }
    }

    public abstract class AppSettingsBase : IAppSettingsBase
    {
        protected AppSettingsBase()
        {
        }

        /// <summary>Defaults by setting name, consulted by the store when a setting was never written.</summary>
        protected IDictionary<string, object> DefaultValues { get; } = new Dictionary<string, object>();

        protected abstract string GetValueOrDefaultStringInternal(string settingsName);
        protected abstract void SetStringValueInternal(string value, string settingsName);
        protected abstract bool GetValueOrDefaultBoolInternal(string settingsName);
        protected abstract void SetBoolValueInternal(bool value, string settingsName);

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string ResourceClientId
        {
            get => GetValueOrDefaultStringInternal(nameof(ResourceClientId));
            set => SetString(value, nameof(ResourceClientId));
        }

        public string ActiveUserId
        {
            get => GetValueOrDefaultStringInternal(nameof(ActiveUserId));
            set => SetString(value, nameof(ActiveUserId));
        }

        public string ActiveUsername
        {
            get => GetValueOrDefaultStringInternal(nameof(ActiveUsername));
            set => SetString(value, nameof(ActiveUsername));
        }

        public string ActiveUserIdentityToken
        {
            get => GetValueOrDefaultStringInternal(nameof(ActiveUserIdentityToken));
            set => SetString(value, nameof(ActiveUserIdentityToken));
        }

        public string ActiveUserResourceAccessToken
        {
            get => GetValueOrDefaultStringInternal(nameof(ActiveUserResourceAccessToken));
            set
            {
                if (SetString(value, nameof(ActiveUserResourceAccessToken)))
                    RaisePropertyChanged(nameof(IsLoggedIn));
            }
        }

        public string ActiveUserResourceRefreshToken
        {
            get => GetValueOrDefaultStringInternal(nameof(ActiveUserResourceRefreshToken));
            set => SetString(value, nameof(ActiveUserResourceRefreshToken));
        }

        /// <summary>Stored as round-trip text in UTC.</summary>
        public DateTimeOffset? ActiveUserLastUpdateInternalTimestamp
        {
            get
            {
                var text = GetValueOrDefaultStringInternal(nameof(ActiveUserLastUpdateInternalTimestamp));
                return DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var value)
                    ? value
                    : null;
            }
            set => SetString(value?.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture), nameof(ActiveUserLastUpdateInternalTimestamp));
        }

        /// <summary>Signed in while an access token for the resource server is held.</summary>
        public bool IsLoggedIn => !string.IsNullOrWhiteSpace(ActiveUserResourceAccessToken);

        private bool SetString(string value, string settingsName)
        {
            if (GetValueOrDefaultStringInternal(settingsName) == value) return false;
            SetStringValueInternal(value, settingsName);
            RaisePropertyChanged(settingsName);
            return true;
        }

        private void RaisePropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

namespace dalvetec.shared.xapps
{
    public interface IActiveUserInfo
    {
        string ActiveUsername { get; }
    }

    /// <summary>The active user's name as the app's settings hold it.</summary>
    internal sealed class SettingsActiveUserInfo : IActiveUserInfo
    {
        private readonly IAppSettingsBase _settings;

        public SettingsActiveUserInfo(IAppSettingsBase settings) => _settings = settings;

        public string ActiveUsername => _settings.ActiveUsername;
    }
}
