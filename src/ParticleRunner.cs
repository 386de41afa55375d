/*
 * Steps every child ParticleSystem by real elapsed time, unaffected by Time.timeScale, once more
 * than frameTime has passed; the component removes itself when there are none.
 */
using UnityEngine;

public class ParticleRunner : MonoBehaviour {
	public float frameTime = 0.03F;

	float lastUpdateTime = Mathf.Infinity;

	private ParticleSystem[] particles;
	// Use this for initialization
	void Start () {
		lastUpdateTime = Time.realtimeSinceStartup;

		particles = GetComponentsInChildren<ParticleSystem> ();

		if(particles == null || particles.Length == 0)
		{
			Object.Destroy(this);
		}
	}
	
	// Update is called once per frame
	void Update () {
		float writeTime = Time.realtimeSinceStartup;
		float deltaTime = writeTime - lastUpdateTime;

		if(deltaTime > frameTime)
		{
			foreach(ParticleSystem ps in particles)
			{
				// With restart false each system advances from its current state, e.g. a 0.05 s
				// gap gives one 0.05 s step.
				ps.Simulate(deltaTime, false, false);
			}
			lastUpdateTime = writeTime;
		}
	}
}
