/// <summary>
/// Four map directions, numbered 0 to 3 in the order they are declared.
/// </summary>
public enum MapDirection
{
    Left,
    Up,
    Down,
    Right,
}
