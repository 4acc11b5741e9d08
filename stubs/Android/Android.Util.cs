// Stand-in for the Android API (Android.Util), written from the app's callers:
// CustomPickerManager only imports it (`using Android.Util;`); this keeps the namespace in existence.
namespace Android.Util
{
    internal static class NamespaceMarker
    {
    }
}
