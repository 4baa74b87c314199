/*
 * Walks a waiting passenger to a tagged target once the bus arrives, then counts it aboard.
 * DriveScript.pickPassengers sets isBusArrive, Update then steers toward the target, and touching
 * it hides the passenger and adds one to numberOfPassengers.
 */
using UnityEngine;

public class PassengerEnterAI : MonoBehaviour {

	public float speed;
 	public string targetTagName;
 	public bool isBusArrive;
 	
 	private Transform target;
 	private GameObject tempObj;
 	
 	private DriveScript driveScript;
 	
 	void Start()
 	{
 		tempObj = GameObject.FindGameObjectWithTag(targetTagName);
 		target = tempObj.transform;
 		
 		// DriveScript is looked up on the target's parent, so the target must be a child of the
 		// bus.
 		driveScript = (DriveScript)tempObj.transform.parent.transform.GetComponent("DriveScript");
 		
 		isBusArrive = false;
 		transform.GetChild(0).transform.animation["policeanim"].speed = 1;
 	}
 	
 	void Update()
  	{
  		if(isBusArrive)
  		{
  			transform.GetChild(0).transform.animation.Play("policeanim");
	  		var rotation = Quaternion.LookRotation(target.position - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 6.0f);
			transform.Translate(0, 0, Time.deltaTime*speed);
		}
		
  	}
  	
  	void OnTriggerEnter(Collider other) 
  	{
  		if(other.transform == target.transform)
  		{
  			gameObject.SetActive(false);
  			driveScript.numberOfPassengers++;
  		}
  	}

}
