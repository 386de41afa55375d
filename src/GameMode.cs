// The level table's mode column: 1 time mode, 2 target mode.
public enum GameMode
{
    TimeLimit = 1,
    CountLimit = 2,
}
