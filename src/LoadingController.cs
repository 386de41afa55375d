/*
 * Loading screen that resets its slider on start and shows a random localised tip every m_Period
 * seconds until it is destroyed. SetProgress lets callers drive the slider.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class LoadingController : MonoBehaviour
{
    public Slider m_Slider;
    public Text m_TipText;
    public string[] m_TipsList;
    public float m_Period = 3f;
    bool isRunning = true;

    // Use this for initialization
    void Start()
    {
        m_Slider.value = 0;
        StartCoroutine(PlayTips());
    }

    void OnDestroy()
    {
        isRunning = false;
    }

    public float SetProgress(float value)
    {
        m_Slider.value = value;
        return value;
    }

    /// <summary>
    /// The loop stops once OnDestroy clears isRunning.
    /// </summary>
    IEnumerator PlayTips()
    {
        while (isRunning)
        {
            RandomTips();
            yield return new WaitForSeconds(m_Period);
        }
    }

    public void RandomTips()
    {
        // The integer Random.Range excludes its upper bound, so the index is valid for a non-empty
        // list.
        var randomIndex = Random.Range(0, m_TipsList.Length);
        var tip = m_TipsList[randomIndex];
        m_TipText.text = Singleton<LanguageManager>.Instance.GetStringByKey(tip);
    }
}
