using UnityEngine;

// Turns its object toward lookObject each frame (LoockerControl sets lookObject), about the z axis.
public class Looker : MonoBehaviour
{
	public Transform lookObject;

	void Update ()
	{
		if (lookObject == null)
			return;
		Vector3 direction = lookObject.position - transform.position;
		transform.eulerAngles = new Vector3 (0, 0, Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg);
	}
}
