/*
 * Glides this object's anchored position to a target at constant speed over duration seconds, one
 * step per frame in a coroutine, then snaps exactly onto the target. Scroll starts a coroutine
 * only when none is running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectSmoother : MonoBehaviour
{
	public float duration = 0.8f;

	public bool horizontal;

	public bool vertical;

	private bool isRunning;

	private RectTransform rectTrans;

	private Vector2 target = Vector2.zero;

	//初始化目标点位置。
	public void Scroll(Vector2 target, bool horizontal, bool vertical)
	{
		rectTrans = GetComponent<RectTransform>();
		if (rectTrans == null)
		{
			return;
		}
		
		// While a scroll runs, the new target replaces this field, but the running coroutine keeps
		// the speed computed from the old target and snaps to the new one only at the end.
		this.target = target;

		this.horizontal = horizontal;
		this.vertical = vertical;

		if (!isRunning)
		{
			isRunning = true;
			StartCoroutine(SmoothScroll());
		}
	}



	IEnumerator SmoothScroll()
	{
		Vector2 ap = rectTrans.anchoredPosition;
		// Example: moving from (0,0) to (0,-400) with duration 0.8 gives -500 units per second on
		// y. With duration 0 the loop never runs and only the final snap applies.
		Vector2 speed = (target - ap) / duration;
		float time = 0f;
		while (isRunning && time < duration)
		{
			yield return null;
			time += Time.deltaTime;

			if (horizontal)
			{
				ap.x += speed.x * Time.deltaTime;
			}

			if (vertical)
			{
				ap.y += speed.y * Time.deltaTime;
			}
			rectTrans.anchoredPosition = ap;
		}

		// The snap sets both components, so an axis left disabled during the glide still jumps to
		// the target here.
		rectTrans.anchoredPosition = target;
		isRunning = false;
	}

	// The engine stops the coroutine with the object, so a later Scroll starts a new one.
	private void OnDisable()
	{
		isRunning = false;
	}
	
}
