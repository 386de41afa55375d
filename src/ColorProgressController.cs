/*
 * Drives a slider-based progress display on a canvas item fitter. Callers push a fill colour and a
 * progress value through write-only properties, and setting the fill to exactly red fires the
 * animator's "cooked" trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorProgressController : CanvasItemPositionFitter
{
    public Slider m_Slider;
    public Image m_FillImage;
    public Animator m_Animator;

    private void Start()
    {
        if (m_Animator == null) m_Animator = GetComponent<Animator>();
    }

    public Color Color
    {
        set
        {
            if (m_FillImage != null)
            {
                m_FillImage.color = value;
                if (value == Color.red && m_Animator != null)
                {
                    m_Animator.SetTrigger("cooked");
                }
            }
        }
    }
    public float Progress
    {
        set
        {
            if (m_Slider != null)
            {
                m_Slider.value = value;
            }
        }
    }
}
