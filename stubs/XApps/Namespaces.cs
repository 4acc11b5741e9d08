// A stand-in for the app maker's framework, written from its callers in src/ZenbeFen: namespaces the
// app imports but takes nothing from. A namespace exists only with a type in it, so each holds a marker.
namespace dalvetec.shared.xapps.Popups
{
    internal static class NamespaceMarker
    {
    }
}

namespace dalvetec.xapps
{
    internal static class NamespaceMarker
    {
    }
}
