/*
 * Plays a scripted dialogue sequence with avatars on the left and right. Play stores the entry
 * list, and LoadAvatar loads each distinct role's avatar one after another into graphics. Once
 * every avatar has loaded, PlayNext shows the first entry. Each later PlayNext is rate limited by
 * m_Interval through the time counter that Update advances; it takes the next entry, shows its
 * text in the left or right dialog and swaps the avatar on that side. An empty list, or OnSkip,
 * ends the sequence through onPlayEnded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Spine.Unity;

public class StoryController : UITopWindow
{
    public Transform m_GuiderRootLeft;
    public Transform m_GuiderRootRight;

    public StoryDialog m_DialogLeft;
    public StoryDialog m_DialogRight;

    public Action onPlayEnded;

    /// <summary>
    /// Minimum number of seconds between accepted PlayNext calls.
    /// </summary>
    public float m_Interval = 0.9f;

    private StoryGraphic m_SkeletonLeft;
    private StoryGraphic m_SkeletonRight;

    private Dictionary<string, StoryGraphic> graphics = new Dictionary<string, StoryGraphic>();

    private List<TableStory> storyList;
    /// <summary>
    /// Seconds since the last accepted PlayNext, advanced every frame in Update.
    /// </summary>
    private float time = 0;
    private int position;

    private void Start()
    {
    }

    private void Update()
    {
        time += Time.deltaTime;

    }

    private void LoadAvatar()
    {
        // Collects each distinct role in first-seen order, so a role used in many entries is
        // loaded only once.
        List<string> assetList = new List<string>();
        for (int i = 0; i < storyList.Count; i++)
        {
            if (!assetList.Contains(storyList[i].role))
            {
                assetList.Add(storyList[i].role);
            }
        }

        // Clearing first keeps graphics.Add in LoadCycle from hitting keys left over from an
        // earlier Play.
        graphics.Clear();
        LoadCycle(assetList);
    }

    /// <summary>
    /// Loads avatars one at a time: each load callback recurses with the remaining list, and the
    /// empty-list case starts playback, so PlayNext runs only after every role is in graphics.
    /// </summary>
    private void LoadCycle(List<string> assetList)
    {
        if (assetList.Count == 0)
        {
            PlayNext();
            return;
        }

        var role = assetList.Pop();
        // The asset path uses the role name as both folder and file, so role "a" loads "a/a".
        ResourceManager.LoadStoryAvatar(string.Format("{0}/{1}", role, role), (obj) =>
        {
            // If a load yields null, the chain stops here and playback does not start.
            if (obj != null)
            {
                // Unity's overloaded bool on this is false once the controller has been destroyed,
                // so an avatar that arrives late is destroyed instead of being stored.
                if (this)
                {
                    graphics.Add(role, obj.GetComponent<StoryGraphic>());
                    LoadCycle(assetList);
                }
                else
                {
                    GameObject.Destroy(obj);
                }
            }
        });
    }

    public override void Open(System.Object arg = null)
    {
        // Only fires the animator's "open" trigger, and only when an Animator is present.
        if (this.m_Animator != null)
        {
            this.m_Animator.SetTrigger("open");
        }
    }

    public void Play(List<TableStory> storyList)
    {
        this.storyList = storyList;
        // Starting the timer at the interval lets the first PlayNext, which runs after loading,
        // pass the rate check.
        time = m_Interval;

        LoadAvatar();
    }

    public void PlayNext()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        // A call that comes within m_Interval of the last accepted one is dropped after the click
        // sound plays; with the default 0.9, a tap 0.5 seconds after the previous one does
        // nothing.
        if (time < m_Interval)
        {
            return;
        }

        time = 0;

        if (storyList != null && storyList.Count > 0)
        {
            // Each accepted call takes one entry off storyList, so the caller's list empties as
            // the story plays.
            var story = storyList.Dequeue();

            position = story.position;
            // A position of 0 uses the left dialog and avatar slot, any other value uses the
            // right, and the dialog on the opposite side is hidden.
            if (story.position == 0)
            {
                m_DialogLeft.PlayStory(story);
                this.m_DialogRight.Hide();

                if (this.m_SkeletonLeft != null)
                {
                    // The previous avatar on this side is hidden before it is replaced; it is
                    // reactivated below if the same role speaks again.
                    m_SkeletonLeft.gameObject.SetActive(false);
                }

                // The indexer throws KeyNotFoundException for a role missing from graphics;
                // LoadAvatar loaded every role in the list passed to Play.
                this.m_SkeletonLeft = this.graphics[story.role];
                if (this.m_SkeletonLeft != null)
                {
                    // Passing false to SetParent places the avatar under this side's root in local
                    // space, before its transform is reset.
                    this.m_SkeletonLeft.transform.SetParent(m_GuiderRootLeft, false);
                    this.m_SkeletonLeft.transform.Reset();
                    m_SkeletonLeft.gameObject.SetActive(true);
                    this.m_SkeletonLeft.Play(story);
                }
            }
            else
            {
                m_DialogRight.PlayStory(story);
                this.m_DialogLeft.Hide();

                if (this.m_SkeletonRight != null)
                {
                    this.m_SkeletonRight.gameObject.SetActive(false);
                }

                this.m_SkeletonRight = this.graphics[story.role];
                if (this.m_SkeletonRight != null)
                {
                    this.m_SkeletonRight.transform.SetParent(m_GuiderRootRight, false);
                    this.m_SkeletonRight.transform.Reset();
                    this.m_SkeletonRight.gameObject.SetActive(true);
                    this.m_SkeletonRight.Play(story);
                }
            }
        }
        else
        {
            // A null or empty list ends the sequence by invoking onPlayEnded.
            OnFinished();
        }
    }

    private void OnFinished()
    {
        if (this.onPlayEnded != null)
        {
            this.onPlayEnded();
        }
    }

    public void OnSkip()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        // Skipping ends at once through the same callback and leaves the remaining entries
        // unplayed.
        OnFinished();
    }

    private void SetSkeletonLeftActive(bool isAcvive)
    {
        if (this.m_SkeletonLeft != null)
        {
            this.m_SkeletonLeft.gameObject.SetActive(isAcvive);
        }
    }

    private void SetSkeletonRightActive(bool isAcvive)
    {
        if (this.m_SkeletonRight != null)
        {
            this.m_SkeletonRight.gameObject.SetActive(isAcvive);
        }
    }
}
