// Which end of a customer entrance the map editor edits: where customers come in or where they leave.
public enum EnumInOut
{
    In,
    Out,
}
