/*
 * Dialog bubble that shows localized guide text at a canvas position, with an optional next
 * indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideDialogController : UIGuideWindow
{
    public Text m_DialogText;
    public GameObject m_NextObject;
	// Use this for initialization
	void Start ()
    {

    }

    /// <summary>
    /// key is looked up through LanguageManager rather than shown as is; canvasPoint becomes the
    /// local position.
    /// </summary>
    public void ShowDialog(string key, Vector2 canvasPoint, bool hasNext = false)
    {
        m_DialogText.text = LanguageManager.Instance.GetStringByKey(key);
        m_NextObject.SetActive(hasNext);
        transform.localPosition = canvasPoint;
        Show();
    }
}
