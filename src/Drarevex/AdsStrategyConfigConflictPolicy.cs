/*
 * How an ads strategy merges a new configuration: drop the current units first, or keep them and
 * let a unit of the new configuration replace the one with the same key.
 */
namespace Drarevex
{
    public enum AdsStrategyConfigConflictPolicy
    {
        ClearCurrent,
        UseNewConfig
    }
}
