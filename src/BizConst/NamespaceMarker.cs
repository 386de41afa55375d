// Imported by CustomerBarStateFactory.
// No type of this game belongs here, so the namespace holds only this marker.
namespace BizConst
{
    internal static class NamespaceMarker
    {
    }
}
