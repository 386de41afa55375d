// Imported by DressupShopDisplay, LanguageText, LocalStateTracker.
// No type of this game belongs here, so the namespace holds only this marker.
namespace CK.Frameworks.Utilities
{
    internal static class NamespaceMarker
    {
    }
}
