/*
 * Sizes the attached orthographic camera from the screen's height-to-width ratio at Start, and
 * again whenever a coroutine polling every period seconds sees the resolution change; each refresh
 * triggers a ScreenResizeEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ScreenAdaptiveCamera : MonoBehaviour
{
	private static int WIDTH_MAX = 1136;
	private static int WIDTH_MIN = 1024;
	private static int HEIGHT_MAX = 768;
	private static int HEIGHT_MIN = 640;

	private int width;
	private int height;
	
	private Camera gameCamera;

	private bool isRunning;

	private float radioMax;
	private float radioMin;
	private float radioMed;
	
	public float period = 5;

	void Start ()
	{
		// radioMax = 768/1024 = 0.75, radioMin = 640/1136 ≈ 0.563 and radioMed = 768/1136 ≈ 0.676.
		radioMax = HEIGHT_MAX * 1f / WIDTH_MIN;
		radioMin = HEIGHT_MIN * 1f / WIDTH_MAX;
		radioMed = HEIGHT_MAX * 1f / WIDTH_MAX;

		gameCamera = GetComponent<Camera>();
		if (gameCamera == null)
		{
			gameCamera = Camera.main;
		}
		Refresh();
		isRunning = true;
		StartCoroutine(CheckResolution());
	}

	void OnDestroy()
	{
		// Ends the polling loop after its current wait.
		isRunning = false;
	}

	private IEnumerator CheckResolution()
	{
		while (isRunning)
		{
			yield return new WaitForSeconds(period);
			if (width != Screen.width || height != Screen.height)
			{
				Refresh();
			}
		}
	}

	private void Refresh()
	{
		width = Screen.width;
		height = Screen.height;

		float screenRadio = height * 1f / width;
		float radio = height;
		// Example: 1920x1080 gives 0.5625, below radioMin, so size 320; 1280x800 gives 0.625, so
		// 1136*0.625/2 = 355; ratios above radioMed give 384.
		if (screenRadio < radioMin)
		{
            radio = HEIGHT_MIN;
		}
		else if (screenRadio > radioMax)
		{
			radio = HEIGHT_MAX;
		}
		else if (screenRadio > radioMed)
        {
			radio = HEIGHT_MAX;
        }
        else
        {
			radio = WIDTH_MAX * screenRadio;
        }

        gameCamera.orthographicSize = radio * 0.5f;

        EventManager.Instance.Trigger<ScreenResizeEvent>().Data().TriggerInMainThread();
    }
}
