/*
 * Moves this object toward a target at a steady speed each frame and stops an animation once it
 * arrives. Meanwhile, a coroutine started in Start keeps a camera inactive and three audio sources
 * disabled for ten seconds, then turns them on.
 */
using UnityEngine;
using System.Collections;

public class manmovement : MonoBehaviour {

	public Transform target;
	public float speed;
	public GameObject[] driveObj;
	public GameObject cam;
	private AudioSource sound;



	// Use this for initialization
	void Start ()
	{
		driveObj[0].GetComponent<AudioSource>().enabled = false;
		driveObj[1].GetComponent<AudioSource>().enabled = false;
		driveObj[2].GetComponent<AudioSource>().enabled = false;
		cam.SetActive (false);
		StartCoroutine ("Delay");


	}
	
	// Update is called once per frame
	void Update () {

		float step = speed * Time.deltaTime;
		transform.position = Vector3.MoveTowards (transform.position, target.position, step);

		// MoveTowards lands exactly on the target once within one step, so this equality holds on
		// arrival and Stop repeats every later frame.
		if (transform.position == target.position)
		{
			animation.Stop("policeanim2");
		}

	
	}


	IEnumerator Delay()
	{
	yield return new WaitForSeconds(10.0f);
	cam.SetActive (true);
	driveObj[0].GetComponent<AudioSource>().enabled = true;
	driveObj[1].GetComponent<AudioSource>().enabled = true;
	driveObj[2].GetComponent<AudioSource>().enabled = true;

	}
}
