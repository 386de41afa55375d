/*
 * Food placed on a cooker mount that follows the cooker's stage by setting a child Animator's
 * state value. Burning also marks the food scorched and refreshes its look.
 */
using UnityEngine;

/// <summary>
/// 摆在厨具挂点(FoodMount)上的食物, 跟随厨具的状态播放 烹饪中/完成/烧焦。
/// 食物的动画(如果有)使用整数参数state: 1烹饪中 2完成 3烧焦。
/// </summary>
public class MountedFood : MonoBehaviour
{
    public Food food;

    void SetState(int state)
    {
        // Without an animator the state is skipped; StartBurn still marks the food scorched.
        Animator animator = GetComponentInChildren<Animator>();
        if (animator != null)
        {
            animator.SetInteger("state", state);
        }
    }

    public void StartWork()
    {
        SetState(1);
    }

    public void StartCookDone()
    {
        SetState(2);
    }

    public void StartBurn()
    {
        SetState(3);
        if (food != null)
        {
            food.Scorched = true;
            food.RefreshScorched();
        }
    }
}
