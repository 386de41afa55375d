/*
 * Coordinates a tutorial overlay made of a mask, arrow, dialog and skip button. Each part is
 * created from its prefab under the guide root on first use and starts hidden. StartGuide records
 * the active guide and shows only the skip button. GuidePoint and GuideWithDialog then aim the
 * mask and arrow and store one-shot callbacks that OnTap fires. A skip event finishes the current
 * guide, StopGuide hides every part, and CreateGuide loads the guider prefab itself.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

public class UIGuider : SingletonOnce<UIGuider>, IEventHandler<GuideSkipEvent>
{

    public GuideMask m_MaskPrefab;
    public GuideArrowController m_ArrowPrefab;
    public GuideDialogController m_DialogPrefab;
    public GuideSkip m_SkipPrefab;

    private bool isRunning;
    private GuideMask m_Mask;
    private GuideArrowController m_Arrow;
    private GuideDialogController m_Dialog;
    private GuideSkip m_Skip;

    /// <summary>
    /// Invalid means no guide is active; StartGuide sets this field and StopGuide resets it.
    /// </summary>
    private UIGuideStep guideId = UIGuideStep.Invalid;
    /// <summary>
    /// onTouchMask needs a tap that the mask accepts, while onTouchAny fires on any tap while the
    /// mask is active.
    /// </summary>
    private Action onTouchMask;
    private Action onTouchAny;

    /// <summary>
    /// Reading this property creates the mask if it does not exist yet, which is why StopGuide
    /// checks the field instead.
    /// </summary>
    public GuideMask GMask
    {
        get
        {
            if (m_Mask == null)
            {
                m_Mask = Instantiate(m_MaskPrefab);
                m_Mask.transform.SetParent(UIRoot.Instance.m_Guide, false);
                m_Mask.gameObject.SetActive(false);
            }
            return m_Mask;
        }
    }

    public GuideArrowController GuideArrow
    {
        get
        {
            if (m_Arrow == null)
            {
                m_Arrow = Instantiate(m_ArrowPrefab);
                m_Arrow.transform.SetParent(UIRoot.Instance.m_Guide, false);
                m_Arrow.gameObject.SetActive(false);
            }
            return m_Arrow;
        }
    }

    public GuideDialogController GuideDialog
    {
        get
        {
            if (m_Dialog == null)
            {
                m_Dialog = Instantiate(m_DialogPrefab);
                m_Dialog.transform.SetParent(UIRoot.Instance.m_Guide, false);
                m_Dialog.gameObject.SetActive(false);
            }
            return m_Dialog;
        }
    }

    public GuideSkip GSkip
    {
        get
        {
            if (m_Skip == null)
            {
                m_Skip = Instantiate(m_SkipPrefab);
                m_Skip.transform.SetParent(UIRoot.Instance.m_Guide, false);
                m_Skip.gameObject.SetActive(false);
            }
            return m_Skip;
        }
    }

    public bool IsRunning
    {
        get { return isRunning; }
    }

    // Use this for initialization
    private void Start()
    {
        EventManager.Instance.Subscribe<GuideSkipEvent>(this);
    }

    protected override void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);

        base.OnDestroy();
    }

    public void OnTap(TapGesture g)
    {
        // Reading GMask here creates the mask if absent, but a fresh mask is inactive, so no
        // callback fires on that tap.
        if (GMask != null && GMask.gameObject.activeSelf)
        {
            if (onTouchMask != null && GMask.IsTouchMask(g.Position))
            {
                // Each callback is cleared before it is invoked, so it runs at most once and can
                // set a new callback for the next tap.
                var callback = onTouchMask;
                onTouchMask = null;
                callback();
            }

            // If both callbacks are set, both can fire on the same tap.
            if (onTouchAny != null)
            {
                var callback = onTouchAny;
                onTouchAny = null;
                callback();
            }
        }
    }

    /// <summary>
    /// Aims the mask at a world point with an explicit radius and sets no touch callback. Callers
    /// here pass a zero point and radius 0 to clear the highlight.
    /// </summary>
    public virtual void GuidePoint(Vector2 center, int radius, bool hasArrow)
    {
        if (GMask != null)
        {
            GMask.ChangeTarget(center, radius, false);
        }

        if (hasArrow && GuideArrow != null)
        {
            Vector3 point = new Vector3(center.x, center.y, 0);
            GuideArrow.GuideTo(point, radius);
        }
        else if (GuideArrow != null)
        {
            GuideArrow.Hide();
        }
    }

    public virtual void GuidePoint(RectTransform target, bool hasArrow, Action onTouchMask)
    {
        // The callback is stored even when no mask exists; the arrow uses the center and radius
        // that the mask computed from the target.
        this.onTouchMask = onTouchMask;
        if (GMask != null)
        {
            GMask.ChangeTarget(target);
            if (hasArrow && GuideArrow != null)
            {
                var worldCenter = GMask.worldCenter;
                Vector3 point = new Vector3(worldCenter.x, worldCenter.y, 0);
                GuideArrow.GuideTo(point, GMask.targetRadius);
            }
            else if (GuideArrow != null)
            {
                GuideArrow.Hide();
            }
        }
    }

    public void GuideWithDialog(int guideId, int stepIdx, RectTransform target, bool hasArrow, Action callback)
    {
        if (GuideDialog == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        List<TableGuideStep> guideSteps = TableManager.GetGuideStepList();
        // Steps are matched by guide id and indexed in table order.
        List<TableGuideStep> stepList = guideSteps.FindAll(item => item.guideId == guideId);
        // A missing step runs the callback at once. For example, with three rows for the guide and
        // stepIdx 3, no dialog is shown.
        if (stepList == null || stepList.Count <= stepIdx)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        GuideDialog.ShowDialog(stepList[stepIdx].dialogText, stepList[stepIdx].dialogPos, false);

        if (target != null)
        {
            GuidePoint(target, hasArrow, callback);
        }
        else
        {
            // Without a target, the mask is cleared and any tap continues the guide.
            this.onTouchAny = callback;
            if (GMask != null)
            {
                GMask.ChangeTarget(Vector2.zero, 0, false);
                if (GuideArrow != null)
                {
                    GuideArrow.Hide();
                }
            }
        }
    }

    public void OnNotify(GuideSkipEvent msg)
    {
        // Only a running guide with a valid id is marked finished, but the overlay is stopped in
        // every case.
        if (isRunning && guideId != UIGuideStep.Invalid)
        {
            GuideUtils.FinishGuide(guideId);

            //if both is in story, need skip in logman
            if (guideId == UIGuideStep.GameStart)
            {
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.SkipStory, true);
            }
        }

        StopGuide();
    }

    public void StartGuide(UIGuideStep guideId)
    {
        // Reading the properties here creates all four overlay parts if they do not exist yet.
        this.guideId = guideId;
        isRunning = true;
        GMask.Hide();
        GuideDialog.Hide();
        GuideArrow.Hide();
        GSkip.Show();
    }

    public void StopGuide()
    {
        isRunning = false;
        guideId = UIGuideStep.Invalid;
        // Fields are checked instead of properties, so stopping does not instantiate prefabs.
        if (m_Mask != null)
        {
            m_Mask.Hide();
        }
        if (m_Arrow != null)
        {
            m_Arrow.Hide();
        }
        if (m_Dialog != null)
        {
            m_Dialog.Hide();
        }
        if (m_Skip != null)
        {
            m_Skip.Hide();
        }
    }

    public bool IsGuide(UIGuideStep guideId)
    {
        return this.guideId == guideId;
    }

    public static void CreateGuide(Action onFinished = null)
    {
        // onFinished runs even when the prefab fails to load, so callers such as the island
        // PreLoad continue either way.
        ResourceManager.LoadUI("Story/Prefabs/UIGuider", obj =>
        {
            if (obj != null)
            {
                obj.transform.SetParent(UIRoot.Instance.m_Guide, false);
            }

            if (onFinished != null)
            {
                onFinished();
            }
        });
    }
}
