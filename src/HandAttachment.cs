/*
 * Holds one object in a character's hand. Assigning Attachment reparents the object, resets it,
 * offsets it, mirrors it when m_FlipX is set, and applies the cached sort order. The sort order is
 * stored even with nothing attached, so later attachments pick it up. Exchange hands the object to
 * another hand, and Clean destroys it.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class HandAttachment : MonoBehaviour
{
    public Vector2 m_Offset = new Vector2(0f, 12f);

    public GameObject m_Attachment;

    public bool m_FlipX;

    int m_SortedOrder;

    void Start()
    {
    }

    public GameObject Attachment
    {
        get { return m_Attachment; }
        set
        {
            m_Attachment = value;
            if (m_Attachment != null)
            {
                m_Attachment.transform.SetParent(transform);
                m_Attachment.transform.Reset();
                m_Attachment.transform.localPosition = m_Offset;
                if (m_FlipX)
                {
                    // Mirrors the object horizontally; with m_FlipX off, the scale is left as
                    // Reset set it.
                    m_Attachment.transform.localScale = new Vector3(-1, 1, 1);
                }
                SortedOrder = m_SortedOrder;
            }
        }
    }

    public void Exchange(HandAttachment target)
    {
        target.Attachment = m_Attachment;
        m_Attachment = null;
    }

    public void Clean()
    {
        if(m_Attachment != null)
        {
            GameObject.Destroy(m_Attachment);
            m_Attachment = null;
        }
    }

    public int SortedOrder
    {
        set
        {
            m_SortedOrder = value;
            if (m_Attachment != null)
            {
                // Only a SortingGroup on the attachment receives the order.
                var group = m_Attachment.GetComponent<SortingGroup>();
                if (group != null)
                {
                    group.sortingOrder = value;
                }
            }
        }
    }
}
