/*
 * Shows a food count on a canvas-fitted label, and any negative number is displayed as "Max".
 */
using UnityEngine;
using UnityEngine.UI;

public class FoodsNumberController : CanvasItemPositionFitter
{
    public Text m_NumberText;

    public void SetNumber(int number)
    {
        if (number >= 0)
        {
            m_NumberText.text = number.ToString();
        }
        else
        {
            m_NumberText.text = "Max";
        }
    }
}
