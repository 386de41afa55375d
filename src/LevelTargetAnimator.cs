/*
 * Shows the animated target icon only when a level-target row exists for the value, then lets the
 * inner LevelTarget fill in its text.
 */
using UnityEngine;

/// 关卡界面上的目标图标, 目标失败时播放动画(状态2)
public class LevelTargetAnimator : StateAnimatorController
{
    public LevelTarget m_Target;

    public void ShowTarget(int targetValue)
    {
        TableLevelTarget target = TableManager.GetLevelTarget(item => item.value == targetValue);
        gameObject.SetActive(target != null);
        if (m_Target != null)
        {
            m_Target.ShowTarget(targetValue);
        }
    }
}
