/*
 * Holds tuning values for touch feedback; each reaction takes a progress t, changes the passed
 * vector in place while t is below 1, and returns false once t reaches 1.
 */
using UnityEngine;

[System.Serializable]
public class TouchEffectParameters
{
	public float duration = 0.3f;
	public int cycles = 1;
	public float powerDecay = 1.0f;
	public float amplitude = 0.05f;
	public Vector3 extraScale = Vector3.one;

	public float speed = 1.0f;

	public Vector3 selectedScale = new Vector3(1.01f, 1.01f, 1.0f);

	public bool WobbleReaction(float t, ref Vector3 scale)
	{
		if(t < 1.0f)
		{
			float phase = (0.5f + t * (cycles + 0.5f)) * Mathf.PI;
			float powerT = Mathf.Pow(t, powerDecay);
			// At t = 0 the sine is 1, so amplitude 0.05 stretches x by 5% and squeezes y by 5%;
			// the (1 - t^powerDecay) factor fades this to zero.
			float scaleFactor = amplitude * (1.0f - powerT) * Mathf.Sin(phase);
			
			scale.x *= ( 1.0f + scaleFactor);
			scale.y *= (1.0f - scaleFactor);

			return true;
		}
		else
			return false;
	}

	public bool SwirlReaction(float t, ref Vector3 eulerAngles)
	{
		if(t < 1.0f)
		{
			float powerT = Mathf.Pow(t, powerDecay);
			float speedFactor = speed * (1.0f - powerT) * Time.smoothDeltaTime;

			Vector3 v = eulerAngles;
			v.z += speedFactor;
			eulerAngles = v;

			return true;
		}
		else
			return false;
	}
}
