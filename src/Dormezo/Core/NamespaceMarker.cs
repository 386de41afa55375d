// Imported by BundleManager.
// No type of this game belongs here, so the namespace holds only this marker.
namespace Dormezo.Core
{
    internal static class NamespaceMarker
    {
    }
}
