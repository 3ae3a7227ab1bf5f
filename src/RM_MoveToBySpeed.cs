/*
 * Moves the object at constant speed toward destinationPosition; when a frame's step would reach
 * it, it snaps there, broadcasts finishEvent if non-empty and removes this component.
 */
using UnityEngine;
using HutongGames;
using HutongGames.PlayMaker.Actions;

public class RM_MoveToBySpeed : MonoBehaviour
{
    public Vector3 destinationPosition;
	public float speed;
	public string finishEvent;
	Vector3 direction;
	Vector3 lastDirection;
	Vector3 newDirection;
	Component thisComponent;
	
    void Start () 
	{
		direction = (destinationPosition-transform.position)/(destinationPosition-transform.position).magnitude;
	}

    void Update () 
	{
		// With speed 2 and a 0.5 s frame, the step is 1, so at distance 0.8 the object snaps to
		// the target instead of overshooting.
		if (Time.deltaTime*speed < Vector3.Distance(destinationPosition, transform.position))
			transform.position += direction*speed*Time.deltaTime;
		else 
		{
			transform.position = destinationPosition; 
      		if (finishEvent.Length>0) PlayMakerFSM.BroadcastEvent(finishEvent);
		  thisComponent = transform.GetComponent<RM_MoveToBySpeed>();
		  DestroyObject(thisComponent);
		}
	}
}
