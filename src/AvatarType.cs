/// <summary>
/// Kind of dress-up item: clothes, adornment or hair style.
/// </summary>
public enum AvatarType
{
    Clothes,
    Adornment,
    HairStyle,
}
