// Imported by Globals, HttpErrorCode, LanguageText, LocalStateTracker.
// No type of this game belongs here, so the namespace holds only this marker.
namespace CK.Frameworks
{
    internal static class NamespaceMarker
    {
    }
}
