/*
 * Runs in the editor and at runtime to record this object's screen position, as an offset from the
 * screen centre, in m_ScreenPosition for use as a dialog position.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenPositionAdapter: MonoBehaviour
{
    public Canvas m_Canvas;

    [Header("Relative to screen center")]
    public Vector2 m_ScreenPosition = Vector2.zero;

    /// <summary>
    /// Set only in Start, so once the object has moved away from it, Refresh runs every frame.
    /// </summary>
    Vector3 worldPoint = Vector3.zero;
	// Use this for initialization
	void Start ()
    {
        worldPoint = transform.position;
        Refresh();
    }

    private void Update()
    {
        if(worldPoint != transform.position)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        Vector2 tmpVec = Vector2.zero;
        if (m_Canvas != null)
        {
            // Uses the canvas's world camera when a canvas is assigned, otherwise the main camera.
            tmpVec = RectTransformUtility.WorldToScreenPoint(m_Canvas.worldCamera, transform.position);
            
        }
        else
        {
            Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
            tmpVec.x = pos.x;
            tmpVec.y = pos.y;
        }

        // Shifts the origin to the screen centre, e.g. on 1920x1080 a point at screen (1060, 640)
        // becomes (100, 100).
        float x = Screen.width / 2.0f;
        float y = Screen.height / 2.0f;
        tmpVec.x -= x;
        tmpVec.y -= y;

        m_ScreenPosition = tmpVec;
    }

    /// <summary>
    /// Context-menu check that shows an empty dialog at the computed position; it needs a
    /// GuideDialogController on the same object.
    /// </summary>
    [ContextMenu("Verify")]
    private void Verify()
    {
        GuideDialogController controller = GetComponent<GuideDialogController>();
        controller.ShowDialog(string.Empty, m_ScreenPosition);
    }

}
