/*
 * Message box that displays a Texture2D passed in on open. Once the social binding check passes,
 * it posts the image as JPEG and closes; if the check fails, the box stays open.
 */
using UnityEngine;
using UnityEngine.UI;

public class DressupShareController : UIMsgBox
{
    public RawImage m_ImgTexture;

    Texture2D m_ImgData;

    protected override void OnOpened(object arg)
    {
        if(arg != null)
        {
            m_ImgData = (Texture2D)arg;
            m_ImgTexture.texture = m_ImgData;
        }
    }

    public void OnShare()
    {
        if(Singleton<SocialManager>.Instance.CheckBind(true))
        {
            if(m_ImgData != null)
            {
                Singleton<SocialManager>.Instance.PostPhoto(m_ImgData.EncodeToJPG(), string.Empty);
            }
            OnBtnClose();
        }
    }
}
