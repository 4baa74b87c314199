using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow")]

public class SmoothFollowCSharp : MonoBehaviour {

	public Transform target;
	public GameObject tempObj;
	public float distance = 6.0f;
	public float height = 1.5f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;

	void Start() { 
		// Overrides the inspector distance on every start.
		distance = 25.0f;
	}

	/// <summary>
	/// Runs after Update, so the camera uses this frame's bus position rather than the last one.
	/// </summary>
	void LateUpdate () {
	
		// Looked up every frame, so a newly tagged target is picked up at once.
		tempObj = GameObject.FindGameObjectWithTag("CameraTarget");
 		target = tempObj.transform;
		
		// Early out if we don't have a target
		if (!target)
			return;
		
		// Calculate the current rotation angles
		float wantedRotationAngle = target.transform.eulerAngles.y;
		float wantedHeight = target.transform.position.y + height;
		
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		// Damp the height
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		// Convert the angle into a rotation
		var currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		// At 60 fps a rotationDamping of 3 closes 5 percent of the angle gap per frame.
		transform.position -= currentRotation * Vector3.forward * distance;
		
		// Set the height of the camera
		transform.position = new Vector3(transform.position.x,currentHeight,transform.position.z);
		
		// Always look at the target
		transform.LookAt (target);
	}
}
