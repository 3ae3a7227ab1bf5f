/*
 * Each frame, turns this object about Z by the device's sideways tilt, but only while its angle
 * stays within 50 degrees of zero.
 */
using UnityEngine;

public class RZ_AccelerometerIconsMover : MonoBehaviour
{
    public float rotationAmplitude;
    public float speed = 50;
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // DeltaAngle maps 350 degrees to -10, so the check works on both sides of zero; once the
        // angle passes 50 degrees, rotation stops.
        if (Mathf.Abs(Mathf.DeltaAngle(0, transform.eulerAngles.z)) < 50)
        {
            transform.eulerAngles += new Vector3(0, 0, Input.acceleration.x * Time.deltaTime * speed);
        }

	}
}
