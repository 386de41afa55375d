// Imported by AvatarController.
// No type of this game belongs here, so the namespace holds only this marker.
namespace Sound
{
    internal static class NamespaceMarker
    {
    }
}
