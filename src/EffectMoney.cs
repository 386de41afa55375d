/*
 * Moves this object from a start point to an end point along a curved iTween path, then runs an
 * optional callback and destroys the object after a short delay.
 */
using UnityEngine;
using System.Collections;
using System;

public class EffectMoney : MonoBehaviour {

	public Action CallBack;
	public string m_EaseType = "easeOutSine";
	public float m_Duration = 1f;
	float m_DelayDuration = 0.2f;

	// Use this for initialization
	void Start () {
	
	}


	public void StartFly(Vector3 From, Vector3 End){

		float top = Mathf.Abs (End.y - From.y) / 4;
		float bottom = Mathf.Abs (End.y - From.y) / 3;
		float rightOffset = 80;
		float left = (Mathf.Abs (End.x - From.x) + rightOffset) / 2;

		// The path bends up and left of the start, then comes in from 80 units left of and below
		// the end; From (0,0) and End (100,120) give waypoints (-90,30) and (20,80).
		Vector3 topWaypoint = new Vector3 (From.x - left,  From.y + top);
		Vector3 bottomWaypoint = new Vector3 (End.x - rightOffset,  End.y - bottom);

		Vector3[] path =  new Vector3[] { topWaypoint, bottomWaypoint, End};

		gameObject.transform.position = From;
		// iTween calls MoveEnd by name when the move finishes.
		iTween.MoveTo(gameObject, iTween.Hash("path", path, "time", m_Duration, "oncomplete", "MoveEnd", "easeType",  m_EaseType));
	}

	void MoveEnd(){
		StartCoroutine (DelayDestroy ());

		if (CallBack != null) {
			CallBack ();
		}
	}

	IEnumerator DelayDestroy(){
		yield return new WaitForSeconds (m_DelayDuration);
		// The object may already be gone during the delay.
		if (this != null && gameObject != null) {
			Destroy (gameObject);
		}
	}
}
