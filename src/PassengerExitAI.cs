/*
 * Walks a spawned passenger toward the object tagged targetTagName and hides it on touching that
 * object.
 */
using UnityEngine;

public class PassengerExitAI : MonoBehaviour {
 
 	public float speed;
 	public string targetTagName;
 	private Transform target;
 	private GameObject tempObj;
 	void Awake()
 	{
 	}
 	
 	
 	void Start()
 	{
 		// Forces speed to 2, overriding any Inspector value.
 		speed = 2;
 		tempObj = GameObject.FindGameObjectWithTag(targetTagName);
 		target = tempObj.transform;
 		
 		transform.GetChild(0).transform.animation["poilceanim"].speed = 1.5f;
 		transform.GetChild(0).transform.animation.Play("poilceanim");
 	}
 	
 	
  	void Update()
  	{
  		var rotation = Quaternion.LookRotation(target.position - transform.position);
		// Slerp with factor deltaTime × 6 turns the walker gradually instead of snapping, and
		// Translate moves it along its own forward axis.
		transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 6.0f);
		transform.Translate(0, 0, Time.deltaTime*speed);
  	}
  	
  	void OnTriggerEnter(Collider other) 
  	{
  		if(other.transform == target.transform)
  		{
  			gameObject.SetActive(false);
  		}
  	}
}
