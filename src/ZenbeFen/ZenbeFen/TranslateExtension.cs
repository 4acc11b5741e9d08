/*
 * XAML markup extension that looks up the Text key in the AppResources string table. When lookup
 * fails or finds nothing it returns the key itself, and when no key is set it returns an empty
 * string.
 */
using System;
using System.Reflection;
using System.Resources;
using ZenbeFen.Resources.Strings;
using ZenbeFen.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.Xaml;

namespace ZenbeFen
{
    [ContentProperty("Text")]

    public class TranslateExtension : IMarkupExtension
    {
        private const string ResourceId = "ZenbeFen.Resources.Strings.AppResources";
        public string Text { get; set; }

        /// <summary>
        /// Lazy, so one resource manager is created on the first lookup and shared by every
        /// instance.
        /// </summary>
        private static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() =>
            new ResourceManager(ResourceId,
                typeof(TranslateExtension).GetTypeInfo().Assembly));

        readonly System.Globalization.CultureInfo ci = null;
        public TranslateExtension()
        {
            // On other platforms ci stays null, so GetString uses the current UI culture.
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
            {
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }
        }

        public object ProvideValue(System.IServiceProvider serviceProvider)
        {
            if (String.IsNullOrWhiteSpace(Text))
                return "";

            string translation = null;
            try
            {
                // Any exception here, such as a missing resource set, is swallowed and the
                // fallback below applies.
                translation = ResMgr.Value.GetString(Text, ci);
            }
            catch (Exception)
            {
            }
            if (translation == null)
            {

                translation = Text; // HACK: returns the key, which GETS DISPLAYED TO THE USER

            }
            return translation;
        }
    }
}
