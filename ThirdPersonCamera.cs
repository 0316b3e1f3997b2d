/*
 * Makes the camera chase an object from 5 units above and 10 behind it in that object's own frame,
 * always looking at it. Until a target is found, the object tagged Player is looked up each frame.
 */
using UnityEngine;

public class ThirdPersonCamera : MonoBehaviour 
{
	public GameObject TrackingObject;
	Vector3 wantedPosition;
	Quaternion wantedOrientation;
	float height = 5.0f;
	float behind = 10.0f;

    /// <summary>
    /// Standard init method
    /// </summary>
	void Start()
	{
	}

    /// <summary>
    /// Update is called once per frame
    /// </summary>
	void Update()
	{
        if (TrackingObject == null)
        {
            TrackingObject = GameObject.FindGameObjectWithTag("Player");
        }

		if (TrackingObject != null)
		{
			wantedPosition = TrackingObject.transform.position +
				TrackingObject.transform.rotation * new Vector3(0,height,-behind);
			wantedOrientation = Quaternion.LookRotation(TrackingObject.transform.position - wantedPosition, new Vector3(0,1,0));

			// Covers half the remaining gap each frame, so the camera eases toward its spot and
			// the lag depends on the frame rate.
			transform.position = Vector3.Lerp(transform.position, wantedPosition, 0.5f);
			transform.rotation = Quaternion.Lerp(transform.rotation, wantedOrientation, 0.5f);
		}
	}
}
