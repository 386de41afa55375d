// The upgrade table's type column.
public enum UpgradeType
{
    Cook = 1,
    Food = 2,
}
