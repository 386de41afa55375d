/*
 * Places a one-shot prop effect and sets its sorting order when Play is called. When
 * OnAnimationEnded is invoked, it calls the stored callback. RequireComponent guarantees the
 * SortingGroup that Play looks up.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;

[RequireComponent(typeof(SortingGroup))]
public class LevelPropsEffect : MonoBehaviour
{
    Action onAnimationEnded;
    void Start()
    {

    }

    public void Play(Vector3 position, int order, Action onAnimationEnded)
    {
        this.onAnimationEnded = onAnimationEnded;
        this.transform.position = position;
        GetComponent<SortingGroup>().sortingOrder = order;
    }

    /// <summary>
    /// Only the callback from the latest Play call is invoked. Nothing happens if it was null.
    /// </summary>
    public void OnAnimationEnded()
    {
        if (onAnimationEnded != null)
        {
            onAnimationEnded();
        }
    }

    public void DestroySelf()
    {
        if (gameObject != null)
        {
            GameObject.Destroy(gameObject);
        }
    }
}
