/*
 * Fills one chat bubble from a ComplainMsg: the player's text or the reply depending on
 * sourceType, a trimmed server timestamp, an optional size-fitting text component, and the avatar
 * of the stored fbId fetched asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactUsItemController : MonoBehaviour
{
    public Text m_TimeText;
    public Text m_MsgText;
    public Image m_Icon;
    
    public void Show(ComplainMsg msg)
    {
        //set different msg
        string mesg = string.Empty;
        if (msg.sourceType == 0)
        {
            mesg = msg.user_message;
        }
        else
        {
            mesg = msg.reply_message;
        }
        m_MsgText.text = mesg;
        
        //set time msg
        string time = msg._serverDate;
        // Keeps only the text before the first '.', dropping a fractional-seconds suffix such as
        // ".123".
        time = time.Split('.')[0];
        m_TimeText.text = time;
        
        SizeFitterText autoSizeText = GetComponent<SizeFitterText>();
        if(autoSizeText != null)
        {
            autoSizeText.SetText(mesg);
        }
        StorageBasic storageBasic = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
        // The avatar always belongs to the locally stored fbId, whichever side sent the message;
        // nothing is loaded without an icon or an fbId.
        if(m_Icon != null && !string.IsNullOrEmpty(storageBasic.fbId))
        {
            Rect rect = m_Icon.gameObject.GetComponent<RectTransform>().rect;
            int width = Mathf.CeilToInt(rect.width);
            int height = Mathf.CeilToInt(rect.height);
            string URL = Singleton<SocialManager>.Instance.GetAvatarURL(storageBasic.fbId, width, height);
            Singleton<WWWCache>.Instance.LoadAsync(URL, storageBasic.fbId, (tag, imageSprite) =>
            {
                // The callback can run after the item is destroyed or recycled, so it checks that
                // the object still exists and that the tag is the requested fbId.
                if (this != null && gameObject != null && imageSprite != null)
                {
                    if(tag == storageBasic.fbId)
                    {
                        m_Icon.sprite = imageSprite;
                    }
                }
            }, true);
        }
    }
}
