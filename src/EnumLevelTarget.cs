// Each name is a levelTarget of the leveltarget table (compared by name).
public enum EnumLevelTarget
{
    AllHappy,
    NoGarbage,
    NoBurn,
}
