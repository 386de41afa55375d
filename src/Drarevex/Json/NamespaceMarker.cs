// Imported by RentaRia.
// No type of this game belongs here, so the namespace holds only this marker.
namespace Drarevex.Json
{
    internal static class NamespaceMarker
    {
    }
}
