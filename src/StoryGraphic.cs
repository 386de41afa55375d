/*
 * Drives one Spine avatar for a story entry. Play sets the body pose and the face animation on
 * separate tracks, faces the avatar by its side and applies the change at once. FlipX exposes the
 * same flip flag for direct use.
 */
using UnityEngine;
using Spine.Unity;

public class StoryGraphic : MonoBehaviour
{
    public SkeletonGraphic m_Skeleton;

    public int m_BodyTrackIndex;
    [HeaderAttribute("Default Animation")]
    [SpineAnimation]
    public string m_BehindAnimation;
    public int m_FaceTrackIndex = 1;

    public void Play(TableStory table)
    {
        if (table != null)
        {
            // An empty pose or animation leaves that track's current animation running; each
            // animation that is set loops.
            if (!string.IsNullOrEmpty(table.pose))
            {
                this.m_Skeleton.AnimationState.SetAnimation(this.m_BodyTrackIndex, table.pose, true);
            }
            if (!string.IsNullOrEmpty(table.animation))
            {
                this.m_Skeleton.AnimationState.SetAnimation(this.m_FaceTrackIndex, table.animation, true);
            }
            // 0: left, 1: right
            this.m_Skeleton.Skeleton.flipX = (table.position == 0);
            // Updating with a zero delta applies the new animations and the flip without advancing
            // time, so the next rendered frame already shows the new pose.
            this.m_Skeleton.Update(0);
        }
    }

    public bool FlipX
    {
        get
        {
            return this.m_Skeleton.Skeleton.flipX;
        }
        set
        {
            this.m_Skeleton.Skeleton.flipX = value;
        }
    }
}
