/*
 * Animates one task's progress from an old to a new count for IslandTask, tweening the count text
 * and the slider over m_TimeDuration seconds and reporting back through ShowProgressEnd when the
 * count tween completes.
 */
using UnityEngine;
using UnityEngine.UI;


public class IslandTaskProgress : MonoBehaviour
{
    public Animator m_Animator;
    public Slider m_Slider;
    public Text m_CountText;
    public Text m_DecText;

    private TableTask m_Task;
    private IslandTask m_Parent;
    private string m_State;
    private float m_TimeDuration = 1f;

    public void Show(IslandTask parent, TableTask task, int from, int to)
    {
        m_Parent = parent;
        m_Task = task;
        m_DecText.text = Singleton<LanguageManager>.Instance.GetStringByKey(task.name, string.Empty);

        // m_State keeps repeated Show or Hide calls from re-firing the same animator trigger.
        if (m_Animator != null && m_State != "open")
        {
            m_State = "open";
            m_Animator.SetTrigger("open");
        }

        // iTween calls the update and complete callbacks by method name, so renaming those methods
        // breaks them.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", from, "to", to, "time", m_TimeDuration,
            "onupdatetarget", gameObject, "onupdate", "TweenOnUpdateCallBack",
            "oncomplete", "TweenEnd"));

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", (float)from, "to", (float)to, "time", m_TimeDuration,
            "onupdatetarget", gameObject, "onupdate", "TweenOnUpdateSlideCallBack"));
    }

    private void TweenOnUpdateCallBack(int newValue)
    {
        m_CountText.text = string.Format("{0}/{1}", newValue.ToString(), m_Task.count);
    }

    private void TweenOnUpdateSlideCallBack(float value)
    {
        // The slider never drops below 0.1: with count 10, a value of 0.5 gives 0.05, shown as
        // 0.1, while 5 gives 0.5.
        m_Slider.value = Mathf.Max(value / m_Task.count, 0.1f);
    }

    private void TweenEnd()
    {
        m_Parent.ShowProgressEnd();
    }

    public void OnShowEnd()
    {

    }

    public void Hide()
    {
        if (m_Animator != null && m_State != "hide")
        {
            m_State = "hide";
            m_Animator.SetTrigger("hide");
        }
    }
}
