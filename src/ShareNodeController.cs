/*
 * Share toggle in the UI. The player's choice is stored under "shareKey" as "1" or "0". If nothing
 * is stored, sharing defaults to on. The node is shown only if SocialManager allows sharing, and
 * the check mark is set only when sharing is on and not in cooldown. TryToShare posts a randomly
 * chosen message with a matching share page URL.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShareNodeController : MonoBehaviour
{
    public GameObject m_CheckImg;
    public List<EnumTextKey> m_MessageList = new List<EnumTextKey> { };
    string m_ShareKey = "shareKey";
    private bool m_OpenShare = true;

    void Start()
    {
        string stateString = LocalStorage.GetGlobalString(m_ShareKey);
        if (!string.IsNullOrEmpty(stateString))
        {
            m_OpenShare = (stateString == "1");
        }
        bool canShare = Singleton<SocialManager>.Instance.CanShare();
        bool inCD = Singleton<SocialManager>.Instance.IsShareInCD();
        this.gameObject.SetActive(canShare);
        this.m_CheckImg.SetActive(!inCD && m_OpenShare);
        // The five message keys are appended after any entries the list already holds.
        m_MessageList.Add(EnumTextKey.key_share_msg1);
        m_MessageList.Add(EnumTextKey.key_share_msg2);
        m_MessageList.Add(EnumTextKey.key_share_msg3);
        m_MessageList.Add(EnumTextKey.key_share_msg4);
        m_MessageList.Add(EnumTextKey.key_share_msg5);
    }

    public void OnCheck()
    {
        // The check image's active state is the toggle itself. Flipping it updates m_OpenShare and
        // saves it right away.
        this.m_CheckImg.SetActive(!this.m_CheckImg.activeSelf);
        m_OpenShare = this.m_CheckImg.activeSelf;
        LocalStorage.SetGlobalString(m_ShareKey, m_OpenShare ? "1" : "0");
    }

    private bool CanShare()
    {
        return this.gameObject.activeSelf && this.m_CheckImg.activeSelf;
    }

    public void TryToShare()
    {
        if (CanShare())
        {
            // The integer Random.Range excludes its maximum, so ranNum runs from 1 to Count. For
            // example, with five messages a roll of 3 picks share03.html and m_MessageList[2].
            int ranNum = Random.Range(1, m_MessageList.Count + 1);
            string URL = Config.GetServerURL(ServerURLType.SHARE_URL) + string.Format("share{0:D2}.html", ranNum);
            string message = JALDATIX.Slots3.L(m_MessageList[ranNum - 1]);
            Singleton<SocialManager>.Instance.ShareFeed(URL, message, null);
        }
    }
}
