/*
 * Looks up localized strings by key in an embedded resource set, falling back to the trimmed key
 * when no entry exists.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Cenovka.Utilities
{
    public static class Translator
    {
        private static CultureInfo ci;
        private const string ResourceId = "ZenbeFen.Resources.Strings.AppResources";
        private static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(Translator).GetTypeInfo().Assembly));

        public static string GetText(string text)
        {
            // The culture is refreshed on every call, but only on iOS and Android; elsewhere ci
            // stays null and ResourceManager uses the current UI culture.
            EnsureCultureInitialized();
            text = text?.Trim();
            // Null, empty or blank keys return an empty string.
            if (string.IsNullOrWhiteSpace(text))
                return "";

            var ret = ResMgr.Value.GetString(text, ci);
            if (ret == null)
            {
                ret = text;
            }

            return ret;
        }

        private static void EnsureCultureInitialized()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
            {
                ci = DependencyService.Get<ZenbeFen.Services.ILocalize>().GetCurrentCultureInfo();
            }
        }
    }
}
