/*
 * Defines the named backend clusters the app can target, each pairing a display name with the
 * address of a JSON config file. Each cluster is a shared static instance, and Default refers to
 * the same object as ReleaseEurope rather than a copy.
 */
namespace Cenovka.Model
{
    public class CenovkaCluster
    {
        /// <summary>
        /// Setters are public, so changing a property on one of the static instances changes it for
        /// every place that uses that field.
        /// </summary>
        public string Name { get; set; } = null;
        public string ConfigFileUrl { get; set; } = null;

        public static readonly CenovkaCluster Demo = new CenovkaCluster
        {
            Name = "Demo",
            ConfigFileUrl = "https://config.example/cenovka-config/Demo-config.json"
        };

        public static readonly CenovkaCluster Preview = new CenovkaCluster
        {
            Name = "Debug Preview",
            ConfigFileUrl = "https://config.example/cenovka-config/Preview-config.json"
        };

        public static readonly CenovkaCluster Dev01 = new CenovkaCluster
        {
            Name = "Dev01",
            ConfigFileUrl = "https://config.example/cenovka-config/Dev01-config.json"
        };

        public static readonly CenovkaCluster Dev02 = new CenovkaCluster
        {
            Name = "Dev02",
            ConfigFileUrl = "https://config.example/cenovka-config/Dev02-config.json"
        };

        public static readonly CenovkaCluster Dev03 = new CenovkaCluster
        {
            Name = "Dev03",
            ConfigFileUrl = "https://config.example/cenovka-config/Dev03-config.json"
        };

        public static readonly CenovkaCluster Dev04 = new CenovkaCluster
        {
            Name = "Dev04",
            ConfigFileUrl = "https://config.example/cenovka-config/Dev04-config.json"
        };

        public static readonly CenovkaCluster Debug = new CenovkaCluster
        {
            Name = "Debug",
            ConfigFileUrl = "https://config.example/cenovka-config/Debug-config.json"
        };

        /// <summary>
        /// Name is DebugBA3 rather than the field name, so anything that shows or matches clusters
        /// by Name sees DebugBA3.
        /// </summary>
        public static readonly CenovkaCluster DebugVALRIRIA2019 = new CenovkaCluster
        {
            Name = "DebugBA3",
            ConfigFileUrl = "https://config.example/cenovka-config/DebugBA3-config.json"
        };

        /// <summary>
        /// Uses the same config file as Demo, so both load identical configuration and differ only
        /// in Name.
        /// </summary>
        public static readonly CenovkaCluster ReleaseDemo = new CenovkaCluster
        {
            Name = "ReleaseDemo",
            ConfigFileUrl = "https://config.example/cenovka-config/Demo-config.json"
        };

        public static readonly CenovkaCluster ReleaseEurope = new CenovkaCluster
        {
            Name = "Europe (EU1)",
            ConfigFileUrl = "https://config.example/cenovka-config/ReleaseEU-config.json"
        };

        public static readonly CenovkaCluster ReleaseSouthEastAsia = new CenovkaCluster
        {
            Name = "Asia (SEA2)",
            ConfigFileUrl = "https://config.example/cenovka-config/ReleaseAsia-config.json"
        };

        /// <summary>
        /// Holds the same reference as ReleaseEurope, so reference equality between the two holds.
        /// </summary>
        public static readonly CenovkaCluster Default = ReleaseEurope;

        /// <summary>
        /// These login and logout redirects are fixed getter-only values, identical on every
        /// cluster instance. The WebView redirects, by contrast, are settable values on
        /// CenovkaClusterConfiguration.
        /// </summary>
        public string CenovkaLocalAppOidcRedirectForLoginExtension { get; } = "cenovka2auth://localhost-preview";
        public string CenovkaLocalAppLogoutOidcRedirectForLoginExtension { get; } = "cenovka2auth://localhost-preview/post-logout";
    }
}
