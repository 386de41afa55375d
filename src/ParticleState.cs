/// 粒子特效动画状态(Animator整数参数state)
public enum ParticleState
{
    /// <summary>
    /// Explicit values keep each number fixed even if members move.
    /// </summary>
    PLAY = 0,
    CLOSE = 1,
}
