/*
 * Message box variant that also shows a sprite and a count. OnOpened lets the base box fill the
 * text and lay out the buttons, then reads the same argument as a UITextureMsgBoxArg to set the
 * image and number.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextureMsgBox : UIMsgBox
{
    /* ============================================================== *
         *                            = 成员 =                            *
         * ============================================================== */

    #region 公開成員

    public Image m_Image;
    public Text m_NumText;

    #endregion

    #region 公開訊息

    /// <summary>
    /// 對話框開啟時輸入的參數型別
    /// </summary>
    public class UITextureMsgBoxArg : UIMsgBox.UIMsgBoxArg
    {
        public Sprite sprite;
        public int num;
    }

    #endregion

    /* ============================================================== *
         *                            = 方法 =                            *
         * ============================================================== */

    protected override void OnOpened(System.Object arg)
    {
        // Run first so the inherited title, content and button fields are applied before the extra
        // fields.
        base.OnOpened(arg);

        // The caller must pass a UITextureMsgBoxArg here, because its sprite and num are read
        // without a null check.
        var textureArg = arg as UITextureMsgBoxArg;
        m_Image.sprite = textureArg.sprite;
        if (textureArg.sprite != null)
        {
            // The image is resized to the sprite's pixel rect; with a null sprite the previous
            // size is kept.
            m_Image.rectTransform.sizeDelta = new Vector2(textureArg.sprite.rect.width, textureArg.sprite.rect.height);
        }

        // For example, a num of 3 shows "X3".
        m_NumText.text = string.Format("X{0}", textureArg.num);
    }
}
