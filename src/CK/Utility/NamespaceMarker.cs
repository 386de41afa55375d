// Imported by MapEntrance.
// No type of this game belongs here, so the namespace holds only this marker.
namespace CK.Utility
{
    internal static class NamespaceMarker
    {
    }
}
