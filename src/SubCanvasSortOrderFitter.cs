/*
 * At Start, adds the sortingOrder of the nearest Canvas on the parent or above to this Canvas's
 * own order, then removes this component so the step happens only once. Example: an own order of 2
 * under a parent at 100 becomes 102.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class SubCanvasSortOrderFitter : MonoBehaviour 
{
    Canvas canvas;

	// Use this for initialization
	void Start () 
    {
        canvas = GetComponent<Canvas>();
        if (canvas != null && transform.parent != null)
        {
            var c = transform.parent.GetComponentInParent<Canvas>();
            if (c != null)
            {
                canvas.sortingOrder += c.sortingOrder;
            }
        }
        
        Destroy(this);
	}
	
}
