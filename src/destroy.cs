using UnityEngine;

public class destroy : MonoBehaviour {
	public GameObject destrong;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () {
		// Schedules removal of destrong ten seconds after this call.
		Destroy (destrong.gameObject, 10);
	}
}
