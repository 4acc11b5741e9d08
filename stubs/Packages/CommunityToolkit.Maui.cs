// Stands in for the NuGet package CommunityToolkit.Maui: only the builder extension the app calls,
// plus the namespaces the app imports (each held open by one internal marker type, so no public
// name is added that could clash with the app's own names).
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>Registers nothing: the app uses no toolkit control, view or service.</summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
        {
            ArgumentNullException.ThrowIfNull(builder);
            return builder;
        }
    }
}

namespace CommunityToolkit.Maui.Views
{
    internal static class NamespaceMarker { }
}

namespace CommunityToolkit.Maui.Storage
{
    internal static class NamespaceMarker { }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    internal static class NamespaceMarker { }
}

namespace CommunityToolkit.Maui.Core.Primitives
{
    internal static class NamespaceMarker { }
}
