// Imported by UpgradeDetailController, UpgradeTableData.
// No type of this game belongs here, so the namespace holds only this marker.
namespace ObviLia.Storage
{
    internal static class NamespaceMarker
    {
    }
}
