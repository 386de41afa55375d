/*
 * Runs one tutorial, given by id, as an ordered list of steps and moves through them one at a
 * time. Init checks storage for finished tutorials and loads the steps from the tables. It then
 * starts the tutorial, and each Update moves to the next step once the current runner reports that
 * it has finished. Ending the tutorial records its id in storage and hides every overlay. PreLoad
 * opens the four overlay windows in a fixed order before a tutorial can use them.
 */
using System.Collections.Generic;
using DataTable;
using UnityEngine;

public class BaseGuider : MonoBehaviour
{
    /// <summary>
    /// Sorted by ascending step id, and m_Step indexes into this list.
    /// </summary>
    protected List<TableGuideStep> m_GuideSteps = new List<TableGuideStep>();

    public int m_GuideId;
    public int m_Step;

    protected TableGuide m_Guide;

    protected bool isRunning = false;
    /// <summary>
    /// Update polls this runner every frame, and this class itself only ever sets it to null.
    /// </summary>
    protected BaseGuideStepRunner currentRunner;

    // 属性
    public GuideMask GMask { get; set; }
    public GuideDialogController GuideDialog { get; set; }
    public GuideArrowController GuideArrow { get; set; }
    public GuideSkip GSkip { get; set; }
    public bool IsRunning { get { return isRunning; } }

    protected virtual void Update()
    {
        // A step moves forward only when a runner is set and reports that it has finished, so at
        // most one step advances per frame.
        if (isRunning && currentRunner != null && currentRunner.IsFinished(this))
        {
            currentRunner.OnStepEnded(this);
            m_Step++;
            Step();
        }
    }

    public virtual bool Init(int guideId)
    {
        m_GuideId = guideId;
        if (m_GuideId > 0)
        {
            // The storage list holds the ids of finished tutorials, so a tutorial that has already
            // been saved never runs again.
            bool isSaved = SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps.Contains(m_GuideId);
            m_Guide = TableManager.GetGuideByID(m_GuideId);
            if (m_Guide != null && !isSaved)
            {
                m_GuideSteps = TableManager.GetGuideStepList().FindAll((item) => item.guideId == m_GuideId);
                // Steps with ids 7, 3 and 5 end up in the order 3, 5, 7.
                m_GuideSteps.Sort((x, y) => x.id > y.id ? 1 : (x.id == y.id ? 0 : -1));
                OnGuideBegan();
                return true;
            }
        }
        // Returns false if the id is zero or less, if the table has no such tutorial, or if the
        // tutorial was already finished.
        return false;
    }

    public virtual void OnGuideBegan()
    {
        isRunning = true;
        m_Step = 0;

        if (GSkip != null)
        {
            GSkip.Show();
        }
        Step();
    }

    public virtual void OnGuideEnded(bool isAbort = false)
    {
        // This guard means a second call neither saves again nor hides the overlays again.
        if (!isRunning)
        {
            return;
        }
        isRunning = false;
        // The Contains check keeps duplicate ids out of the list, and IsDirty marks the storage as
        // changed.
        if (m_GuideId > 0 && !SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps.Contains(m_GuideId))
        {
            SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps.Add(m_GuideId);
            SingletonPersistent<StorageManager>.Instance.GetStorage().guide.IsDirty = true;
        }
        currentRunner = null;
        if (GMask != null)
        {
            GMask.Hide();
        }
        if (GuideArrow != null)
        {
            GuideArrow.Hide();
        }
        if (GuideDialog != null)
        {
            GuideDialog.Hide();
        }
        if (GSkip != null)
        {
            GSkip.Hide();
        }
    }

    protected virtual void Step()
    {
        // With three steps, m_Step reaching 3 ends the tutorial, and an empty step list ends it as
        // soon as it begins.
        if (m_Step >= m_GuideSteps.Count)
        {
            OnGuideEnded();
            return;
        }
        // 隐藏所有控件
        if (GMask != null)
        {
            // The mask is given a new target here instead of being hidden, so it stays visible
            // between steps.
            GMask.ChangeTarget(Vector2.zero, 0);
        }
        if (GuideArrow != null)
        {
            GuideArrow.Hide();
        }
        if (GuideDialog != null)
        {
            GuideDialog.Hide();
        }
    }

    public virtual void GuidePoint(Vector2 center, int radius, bool hasArrow, bool isTransparent = false)
    {
        if (GMask != null)
        {
            GMask.ChangeTarget(center, radius, isTransparent);
        }
        if (hasArrow && GuideArrow != null)
        {
            Vector3 endPos = new Vector3(center.x, center.y, 0);
            GuideArrow.GuideTo(endPos, radius);
        }
    }

    public virtual void GuidePoint(RectTransform target, bool hasArrow)
    {
        if (GMask != null)
        {
            GMask.ChangeTarget(target);
            if (hasArrow && GuideArrow != null)
            {
                // The center and radius are read only after ChangeTarget, so the arrow points at
                // the new target.
                Vector2 center = GMask.worldCenter;
                Vector3 endPos = new Vector3(center.x, center.y, 0);
                GuideArrow.GuideTo(endPos, GMask.targetRadius);
            }
        }
    }

    public virtual bool HasMask()
    {
        // activeSelf looks only at the mask's own GameObject and ignores its parents.
        return GMask != null && GMask.gameObject.activeSelf;
    }

    protected virtual void PreLoad(System.Action onLoaded)
    {
        // Each window opens inside the previous window's callback, so onLoaded runs only after all
        // four have loaded. If a cast fails, that overlay stays null and is skipped everywhere
        // else.
        Singleton<UIManager>.Instance.OpenGuideWindow("Story/Prefabs/GuideMask", (gmask) =>
        {
            GMask = gmask as GuideMask;
            if (GMask != null)
            {
                GMask.Hide();
            }

            Singleton<UIManager>.Instance.OpenGuideWindow("Story/Prefabs/beginner_frame", (obj) =>
            {
                GuideDialog = obj as GuideDialogController;
                if (GuideDialog != null)
                {
                    GuideDialog.Hide();
                }

                Singleton<UIManager>.Instance.OpenGuideWindow("Story/Prefabs/arrow", (arrow) =>
                {
                    GuideArrow = arrow as GuideArrowController;
                    if (GuideArrow != null)
                    {
                        GuideArrow.Hide();
                    }

                    Singleton<UIManager>.Instance.OpenGuideWindow("Story/Prefabs/skip", (skip) =>
                    {
                        GSkip = skip as GuideSkip;
                        if (GSkip != null)
                        {
                            GSkip.Hide();
                        }
                        if (onLoaded != null)
                        {
                            onLoaded();
                        }
                    }, null);
                }, null);
            }, null);
        }, null);
    }
}
