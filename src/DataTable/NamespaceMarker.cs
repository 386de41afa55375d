// Imported by BaseGuider.
// No type of this game belongs here, so the namespace holds only this marker.
namespace DataTable
{
    internal static class NamespaceMarker
    {
    }
}
