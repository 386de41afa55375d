/*
 * Drives the visuals of one station level. Each stage call sets the animator's integer "state" (0
 * reset, 1 working, 2 done, 3 burnt) and applies the same stage to every food mount that holds
 * food. Reset also clears all mounts, and the end of the done animation is reported back to the
 * owning Content.
 */
using UnityEngine;
public class ContentLevel : MonoBehaviour
{
    public Animator animator;
    public FoodMount[] foodMounts;
    public GameObject progress;
    public GameObject foodsNumber;
    public Content content;


    public void StartWork()
    {
        if (animator != null)
        {
            animator.SetInteger("state", 1);
        }

        if(foodMounts != null)
        {
            for(int i = 0; i < foodMounts.Length;i ++)
            {
                if(foodMounts[i] != null && foodMounts[i].HasFood())
                {
                    foodMounts[i].food.StartWork();
                }
            }
        }
    }

    public void StartCookDone()
    {
        if (animator != null)
        {
            animator.SetInteger("state", 2);
        }

        if (foodMounts != null)
        {
            for (int i = 0; i < foodMounts.Length; i++)
            {
                if (foodMounts[i] != null && foodMounts[i].HasFood())
                {
                    foodMounts[i].food.StartCookDone();
                }
            }
        }
    }

    public void StartBurn()
    {
        if (animator != null)
        {
            animator.SetInteger("state", 3);
        }

        if (foodMounts != null)
        {
            for (int i = 0; i < foodMounts.Length; i++)
            {
                if (foodMounts[i] != null && foodMounts[i].HasFood())
                {
                    foodMounts[i].food.StartBurn();
                }
            }
        }
    }

    /// <summary>
    /// Sets the animator back to 0 and removes every food. Unlike the stage calls, this requires
    /// foodMounts to be assigned.
    /// </summary>
    public void Reset()
    {
        if (animator != null)
        {
            animator.SetInteger("state", 0);
        }
        RemoveAllFood();
    }
    /// <summary>
    /// Same effect as StartCookDone.
    /// </summary>
    public void Done()
    {
        StartCookDone();
    }

    /// <summary>
    /// Passes the end of the done animation to the owning Content, if one is assigned.
    /// </summary>
    public void CookDoneAnimationEnd()
    {
        if (content != null)
        {
            content.CookDoneAnimationEnd();
        }
    }

    void RemoveAllFood()
    {
        for(int i = 0; i < foodMounts.Length;i ++)
        {
            if(foodMounts[i] != null)
            {
                foodMounts[i].RemoveFood();
            }
        }
    }
}
