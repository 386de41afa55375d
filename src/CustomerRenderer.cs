/*
 * Customer renderer whose only addition sets the emotion Animator integer, forced to Normal when
 * asked.
 */
using UnityEngine;

public class CustomerRenderer : RoleRenderer
{
    /// 表情动画: Animator整数参数emotion, 取值为PatienceStage
    public void OnEmotionChanged(PatienceStage stage, bool forceNormal)
    {
        if (m_Animator != null)
        {
            m_Animator.SetInteger("emotion", (int)(forceNormal ? PatienceStage.Normal : stage));
        }
    }
}
