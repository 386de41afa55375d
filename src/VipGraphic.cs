/*
 * Cycles random Spine animations on a SkeletonGraphic. Play loops while m_Graphic is set, waiting
 * m_Duration seconds and then starting a randomly chosen looping animation on track 0. LoadGraphic
 * attaches a loaded VIP avatar graphic as a child and starts the loop on it.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

public class VipGraphic : MonoBehaviour
{
    public SkeletonGraphic m_Graphic;
    public string[] m_Animations;
    public float m_Duration = 3;

    void Start()
    {
        StartCoroutine(Play());
    }

    private void LoadGraphic()
    {
        ResourceManager.LoadVipAvatarGraphic(obj =>
        {
            // The callback may arrive after this object is destroyed; in that case the loaded
            // object is destroyed rather than left without a parent.
            if (this != null && gameObject != null)
            {
                if (obj != null)
                {
                    obj.transform.SetParent(transform);
                    obj.transform.Reset();
                    m_Graphic = obj.GetComponent<SkeletonGraphic>();

                    StartCoroutine(Play());
                }
            }
            else if (obj != null)
            {
                Destroy(obj);
            }
        });
    }

    private IEnumerator Play()
    {
        // The loop stops once m_Graphic is null, including when it was never assigned.
        while (m_Graphic != null)
        {
            // The first change of animation happens only after the first wait.
            yield return new WaitForSeconds(m_Duration);

            if (m_Animations != null && m_Animations.Length > 0)
            {
                // The integer Random.Range excludes its upper bound, so 4 names give an index from
                // 0 to 3.
                int index = Random.Range(0, m_Animations.Length);
                m_Graphic.AnimationState.SetAnimation(0, m_Animations[index], true);
            }
        }
    }
}
