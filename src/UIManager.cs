/*
 * Singleton that loads UI prefabs by name and places them under UIRoot's layers. A pop window goes
 * through two stages: once loaded, it is opened, parented, deactivated and parked in
 * m_ToPopWindows, and the current top window is hidden. When OnPopWindowHideEnded confirms that
 * hide, the parked windows join m_PopUpWindows and the stack's top is shown. m_OpenWindows holds a
 * window's name from request until close, so the same window cannot be requested twice, even while
 * it loads. Level, top, guide and message-box windows are parented directly, and the loading
 * indicator is reference counted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class UIManager : Singleton<UIManager>
{
    #region ui pop window functions

    /// <summary>
    /// Pop windows already promoted onto the stack; StackPeek on this list picks the visible one.
    /// </summary>
    private List<UIPopWindow> m_PopUpWindows;
    /// <summary>
    /// Loaded pop windows kept inactive until the current top window finishes hiding.
    /// </summary>
    private List<UIPopWindow> m_ToPopWindows;
    /// <summary>
    /// The pop window currently shown, or null when none is.
    /// </summary>
    private UIPopWindow m_TopPopWindow;

    /// <summary>
    /// Names of pop windows requested through the name overload of OpenPopWindow and not yet
    /// closed; IsPopWindowOpening checks this list.
    /// </summary>
    private List<string> m_OpenWindows;

    public UIManager()
    {
        m_PopUpWindows = new List<UIPopWindow>();
        m_ToPopWindows = new List<UIPopWindow>();
        m_OpenWindows = new List<string>();
    }

    /// <summary>
    /// clear all popup windows and delete they from memory immediately
    /// </summary>
    public void ClearPopUpWindows()
    {
        // Both stacked and parked windows are released and all tracking is reset, so the next pop
        // window opens with no top to hide.
        UIRoot.Instance.ResetMask();

        for (int i = 0; i < m_PopUpWindows.Count; i++)
        {
            m_PopUpWindows[i].Release();
        }
        m_PopUpWindows.Clear();
        for (int i = 0; i < m_ToPopWindows.Count; i++)
        {
            m_ToPopWindows[i].Release();
        }
        m_TopPopWindow = null;
        m_ToPopWindows.Clear();
        m_OpenWindows.Clear();

        // This also removes level and top windows, not just pop windows.
        GameObjectVisitor.RemoveAllChildren(UIRoot.Instance.m_Level.gameObject);
        GameObjectVisitor.RemoveAllChildren(UIRoot.Instance.m_Top.gameObject);
        GameManager.Instance.TryToQuit = false;
    }

    public void ClearAllWindows()
    {
        this.ClearPopUpWindows();

        m_OpenWindows.Clear();

        GameObjectVisitor.RemoveAllChildren(UIRoot.Instance.m_Guide.gameObject);
        GameObjectVisitor.RemoveAllChildren(UIRoot.Instance.m_Loading.gameObject);
        GameObjectVisitor.RemoveAllChildren(UIRoot.Instance.m_Effect.gameObject);

        // Message boxes flagged DontAutoDestroy survive; every other child of the message node is
        // destroyed, including children with no UIMsgBox. Destroy is deferred to the end of the
        // frame, so the loop over the transform is not disturbed.
        foreach (Transform child in UIRoot.Instance.m_MsgBox.transform)
        {
            UIMsgBox msgBox = child.GetComponent<UIMsgBox>();
            if (msgBox == null || !msgBox.DontAutoDestroy)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Open a popup window
    /// </summary>
    public void OpenPopWindow(string name, Action<UIPopWindow> onLoaded = null, System.Object args = null, Action callBack = null)
    {
        // The name is recorded before the asynchronous load, so a second request made during
        // loading returns here. It is removed again if the load fails or the prefab lacks
        // UIPopWindow, so the request can be retried.
        if (this.IsPopWindowOpening(name))
        {
            return;
        }
        m_OpenWindows.Add(name);
        LoadWindow(name, (GameObject obj) =>
        {
            if (obj != null)
            {
                UIPopWindow window = obj.GetComponent<UIPopWindow>();
                if (window != null)
                {
                    // The object is named after the request, and ClosePopWindow and CloseTopWindow
                    // use that name to clear m_OpenWindows.
                    window.name = name;
                    window.m_CallBack = callBack;
                    window.Open(args);

                    UIRoot.Instance.AddChildToPopNode(window.transform);
                    // The window is parked inactive and appears only after OnPopWindowHideEnded
                    // promotes and shows it.
                    obj.SetActive(false);
                    m_ToPopWindows.Push(window);

                    // onLoaded runs before the top window is hidden, so callers can configure the
                    // window before it becomes visible.
                    if (onLoaded != null)
                    {
                        onLoaded(window);
                    }

                    this.HideTopWindow();
                }
                else
                {
                    Debug.LogErrorFormat("Error: UIPopWindow component NOT found! [{0}]", name);
                    m_OpenWindows.Remove(name);
                    GameObject.Destroy(obj);
                }
            }
            else
            {
                m_OpenWindows.Remove(name);
            }
        });
    }

    /// <summary>
    /// Opens an existing object as a pop window. Its name is not added to m_OpenWindows, so
    /// IsPopWindowOpening does not report it; an object without UIPopWindow is ignored.
    /// </summary>
    public void OpenPopWindow(GameObject obj, System.Object args = null, Action callBack = null)
    {
        UIPopWindow window = obj.GetComponent<UIPopWindow>();
        if (window != null)
        {
            window.m_CallBack = callBack;
            window.Open(args);
            UIRoot.Instance.AddChildToPopNode(window.transform);
            obj.SetActive(false);
            m_ToPopWindows.Push(window);
            this.HideTopWindow();
        }
    }

    public void OpenGuideWindow(string name, Action<UIGuideWindow> onLoaded = null, System.Object args = null)
    {
        // Guide windows bypass the pop stack and the duplicate check; onLoaded receives null if
        // the load fails or the prefab has no UIGuideWindow.
        LoadWindow(name, (obj) =>
        {
            UIGuideWindow window = null;
            if (obj != null)
            {
                window = obj.GetComponent<UIGuideWindow>();
                if (window != null)
                {
                    window.name = name;
                    window.Open(args);
                    window.transform.SetParent(UIRoot.Instance.m_Guide, false);
                }
                else
                {
                    Debug.LogErrorFormat("Error: UIPopWindow component NOT found! [{0}]", name);
                }
            }

            if (onLoaded != null)
            {
                onLoaded(window);
            }
        });
    }

    private void HideTopWindow()
    {
        // With no top window, null equals m_TopPopWindow, so the parked windows are promoted at
        // once. With a top window that is already inactive, null does not match, and promotion
        // waits for a call that passes that window.
        if (m_TopPopWindow == null || !m_TopPopWindow.gameObject.activeSelf)
        {
            // ATTENTIONS: DO NOT delete this directly!!!
            this.OnPopWindowHideEnded(null);
            return;
        }

        // Promotion of the parked windows waits until OnPopWindowHideEnded is called with this
        // window.
        m_TopPopWindow.Hide();
    }

    public void OnPopWindowHideEnded(UIPopWindow window)
    {
        // Calls for any window other than the current top are ignored, so a stale hide notice
        // cannot change the stack.
        if (window == m_TopPopWindow)
        {
            m_TopPopWindow = null;

            // Every parked window is promoted at once; if several loaded before the hide ended,
            // only the one StackPeek returns is shown.
            for (int i = 0; i < m_ToPopWindows.Count; i++)
            {
                m_PopUpWindows.Push(m_ToPopWindows[i]);
            }
            m_ToPopWindows.Clear();

            if (m_PopUpWindows.Count > 0)
            {
                m_TopPopWindow = m_PopUpWindows.StackPeek();
                m_TopPopWindow.Show();
            }
        }
    }

    public void ClosePopWindow(UIPopWindow window)
    {
        // A window is released only if it is on the stack; a parked window just loses its name
        // entry. Closing the top window also promotes the parked windows and shows the next one.
        if (m_OpenWindows.Contains(window.name))
        {
            m_OpenWindows.Remove(window.name);
        }

        if (m_PopUpWindows.Contains(window))
        {
            m_PopUpWindows.Remove(window);
            window.Release();
        }

        if (window == m_TopPopWindow)
        {
            this.OnPopWindowHideEnded(window);
        }
    }

    public void CloseTopWindow()
    {
        // Unlike ClosePopWindow, this does not promote parked windows: it releases the top window
        // and shows the next stacked one, and it shows the stack's top even when no window was set
        // as top.
        if (m_TopPopWindow != null)
        {
            m_OpenWindows.Remove(m_TopPopWindow.name);
            m_TopPopWindow.Release();
            m_PopUpWindows.Remove(m_TopPopWindow);
            m_TopPopWindow = null;
        }

        if (m_PopUpWindows.Count > 0)
        {
            m_TopPopWindow = m_PopUpWindows.StackPeek();
            m_TopPopWindow.Show();
        }
    }

    public UIPopWindow GetTopPopWindow()
    {
        return m_TopPopWindow;
    }

    public bool IsPopWindowOpening(string name)
    {
        return m_OpenWindows.Contains(name);
    }
    #endregion ui pop window functions

    #region ui level window functions

    private void LoadWindow(string name, Action<GameObject> onLoaded)
    {
        // The callback's result is passed on unchanged, and each caller handles a null object
        // itself.
        ResourceManager.LoadUI(name, obj =>
        {
            onLoaded(obj);
        });
    }

    public void OpenLevelWindow(string name, Action<UITopWindow> onLoaded = null, System.Object args = null)
    {
        UITopWindow window = null;
        // onLoaded receives null when loading fails or the prefab has no UITopWindow; in the
        // second case the object is still parented under the level node.
        LoadWindow(name, (GameObject obj) =>
          {
              if (obj != null)
              {
                  window = obj.GetComponent<UITopWindow>();
                  if (window != null)
                  {
                      window.Open(args);
                      window.Show();
                  }
                  obj.transform.SetParent(UIRoot.Instance.m_Level, false);
              }

              if (onLoaded != null)
              {
                  onLoaded(window);
              }
          });
    }

    public void OpenLevelWindow(GameObject obj, System.Object args = null)
    {
        UITopWindow window = obj.GetComponent<UITopWindow>();
        if (window != null)
        {
            window.Open(args);
            window.Show();
        }
        obj.transform.SetParent(UIRoot.Instance.m_Level, false);
    }

    #endregion ui level window functions

    #region ui top window functions

    public void OpenTopWindow(string name, Action<GameObject> onLoaded = null, System.Object args = null)
    {
        UITopWindow window = null;
        // Works like OpenLevelWindow but under the top node, and onLoaded receives the GameObject
        // itself, which is null when loading failed.
        LoadWindow(name, (GameObject obj) =>
        {
            if (obj != null)
            {
                window = obj.GetComponent<UITopWindow>();
                if (window != null)
                {
                    window.Open(args);
                    window.Show();
                }
                obj.transform.SetParent(UIRoot.Instance.m_Top, false);
            }

            if (onLoaded != null)
            {
                onLoaded(obj);
            }
        });
    }

    public void OpenTopWindow(GameObject obj, System.Object args = null)
    {
        UITopWindow window = obj.GetComponent<UITopWindow>();
        if (window != null)
        {
            window.Open(args);
            window.Show();
        }
        // The object is parented under the top node even when it has no UITopWindow component.
        obj.transform.SetParent(UIRoot.Instance.m_Top, false);
    }
    #endregion ui top window functions

    #region ui msg box functions

    public void ShowMsgBoxByKey(EnumTextKey contentKey, EnumTextKey buttonKey, UIMsgBox.CloseEvent onCloseEvent = null, bool autoClose = true, bool destroyOnLoad = true)
    {
        // Single-button box: the content and button texts are looked up from their keys.
        string txt = Singleton<LanguageManager>.instance.GetStringByKey(contentKey);
        string buttonText = Singleton<LanguageManager>.instance.GetStringByKey(buttonKey);
        this.ShowMsgBox(txt, buttonText, onCloseEvent, autoClose, destroyOnLoad);
    }

    public void ShowMsgBoxByKey(EnumTextKey contentKey, EnumTextKey okButtonKey, EnumTextKey cancelButtonKey, UIMsgBox.CloseEvent onCloseEvent = null, bool autoClose = true, bool destroyOnLoad = true)
    {
        string txt = Singleton<LanguageManager>.instance.GetStringByKey(contentKey);
        // Two-button boxes pass both labels in one btnText joined by '|', for example "OK|Cancel".
        string buttonText = string.Format("{0}|{1}", Singleton<LanguageManager>.instance.GetStringByKey(okButtonKey), Singleton<LanguageManager>.instance.GetStringByKey(cancelButtonKey));
        this.ShowMsgBox(txt, buttonText, onCloseEvent, autoClose, destroyOnLoad);
    }

    public void ShowMsgBoxByKey(EnumTextKey titleKey, EnumTextKey contentKey, EnumTextKey okButtonKey, EnumTextKey cancelButtonKey, UIMsgBox.CloseEvent onCloseEvent = null, bool autoClose = true, bool destroyOnLoad = true)
    {
        string title = Singleton<LanguageManager>.instance.GetStringByKey(titleKey);
        string txt = Singleton<LanguageManager>.instance.GetStringByKey(contentKey);
        string buttonText = string.Format("{0}|{1}", Singleton<LanguageManager>.instance.GetStringByKey(okButtonKey), Singleton<LanguageManager>.instance.GetStringByKey(cancelButtonKey));
        // Only this overload passes a title; the other overloads leave it null.
        this.ShowMsgBox(txt, buttonText, onCloseEvent, autoClose, destroyOnLoad, title);
    }

    public void ShowMsgBox(string content, string btnText, UIMsgBox.CloseEvent onCloseEvent = null, bool autoClose = true, bool destroyOnLoad = true, string title = null)
    {
        UIMsgBox window = null;
        // Each call loads a fresh notice prefab, so repeated calls stack several boxes under the
        // message node.
        LoadWindow("Common/Prefabs/common_notice", (GameObject obj) =>
            {
                if (obj != null)
                {
                    window = obj.GetComponent<UIMsgBox>();
                    if (window != null)
                    {
                        // A destroyOnLoad of false marks the box DontAutoDestroy, which keeps it
                        // through ClearAllWindows.
                        window.DontAutoDestroy = !destroyOnLoad;
                        UIMsgBox.UIMsgBoxArg arg = new UIMsgBox.UIMsgBoxArg();
                        arg.title = title;
                        arg.content = content;
                        arg.btnText = btnText;
                        arg.autoClose = autoClose;
                        window.Open(arg);
                        window.Show();
                        if (onCloseEvent != null)
                        {
                            window.OnCloseEvent += onCloseEvent;
                        }
                        UIRoot.Instance.AddChildToMsgNode(window.transform);
                    }
                }
            });
    }

    public void ShowTextureMsgBox(Sprite sprite, int num, string content, string btnText, UIMsgBox.CloseEvent onCloseEvent = null)
    {
        UIMsgBox window = null;
        // Loads a box that shows a sprite and a number. A UITextureMsgBox is stored in a UIMsgBox
        // variable, so it takes the same close event; DontAutoDestroy is left unset here.
        LoadWindow("Common/Prefabs/Get_common", (GameObject obj) =>
        {
            if (obj != null)
            {
                window = obj.GetComponent<UITextureMsgBox>();
                if (window != null)
                {

                    UITextureMsgBox.UITextureMsgBoxArg arg = new UITextureMsgBox.UITextureMsgBoxArg();
                    arg.content = content;
                    arg.btnText = btnText;
                    arg.sprite = sprite;
                    arg.num = num;
                    window.Open(arg);
                    window.Show();
                    if (onCloseEvent != null)
                    {
                        window.OnCloseEvent += onCloseEvent;
                    }
                    UIRoot.Instance.AddChildToMsgNode(window.transform);
                }
            }
        });
    }

    #endregion ui msg box functions

    #region ui page functions
    /// <summary>
    /// Open a popup window
    /// </summary>
    public void ShowPageOnMsgBoxNode(string name, Action<UIPopWindow> onLoaded = null, System.Object args = null, Action callBack = null)
    {
        // The page is shown at once on the message node, bypassing the pop stack and
        // m_OpenWindows, so the same name can open repeatedly; a prefab without UIPopWindow is
        // destroyed.
        LoadWindow(name, (GameObject obj) =>
        {
            if (obj != null)
            {
                UIPopWindow window = obj.GetComponent<UIPopWindow>();
                if (window != null)
                {
                    window.name = name;
                    window.m_CallBack = callBack;
                    window.Open(args);
                    window.Show();
                    UIRoot.Instance.AddChildToMsgNode(window.transform);
                    if (onLoaded != null)
                    {
                        onLoaded(window);
                    }
                }
                else
                {
                    Debug.LogErrorFormat("Error: ShowPageOnMsgBoxNode component NOT found! [{0}]", name);
                    GameObject.Destroy(obj);
                }
            }
        });
    }

    #endregion ui page functions

    #region indicator

    public void ShowIndicator()
    {
        // Reference counted: only a call made with no spinner and a zero count starts a load,
        // later calls just raise the count, and the spinner stays until matching HideIndicator
        // calls bring the count back to zero.
        if (m_Indicatorwindow == null && m_IndicatorShowCount == 0)
        {
            m_IndicatorShowCount++;
            LoadWindow("loading/Prefabs/indicator_spin", (GameObject obj) =>
            {
                if (obj != null)
                {
                    // Trace of Show, then Hide during loading, then Show again: the second Show
                    // starts a second load. The first result arrives with count 1 and no spinner,
                    // so it is kept; the second result finds a spinner and is destroyed.
                    if (m_IndicatorShowCount > 0 && m_Indicatorwindow == null)
                    {
                        m_Indicatorwindow = obj.GetComponent<ProgressIndicatorController>();
                        m_Indicatorwindow.transform.SetParent(UIRoot.Instance.m_Loading, false);
                    }
                    else
                    {
                        GameObject.Destroy(obj);
                    }
                }
            }
            );
        }
        else
        {
            // If a load returned null, the count stays raised with no spinner, and later calls
            // only count until hides bring it back to zero.
            m_IndicatorShowCount++;
        }
    }

    public void HideIndicator()
    {
        m_IndicatorShowCount--;
        // Extra hides clamp at zero, so an unmatched HideIndicator cannot leave a negative count
        // that would swallow a later ShowIndicator.
        if (m_IndicatorShowCount < 0)
        {
            m_IndicatorShowCount = 0;
        }
        if (m_Indicatorwindow != null && m_IndicatorShowCount == 0)
        {
            GameObject.Destroy(m_Indicatorwindow.gameObject);
            m_Indicatorwindow = null;
        }
    }

    /// <summary>
    /// The spinner instance, null until its load completes and again after it is destroyed.
    /// </summary>
    private ProgressIndicatorController m_Indicatorwindow;
    /// <summary>
    /// Number of ShowIndicator calls not yet matched by HideIndicator.
    /// </summary>
    private int m_IndicatorShowCount;



    #endregion indicator
}
