// Imported by LocalStateTracker.
// No type of this game belongs here, so the namespace holds only this marker.
namespace CK.Frameworks.UI
{
    internal static class NamespaceMarker
    {
    }
}
