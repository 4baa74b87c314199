/*
 * Drives a bus with wheel colliders and runs its passenger stops. Each frame Update casts a ray
 * straight down from the bus. Landing on a StartPoint or EndPoint marker parks the bus on that
 * marker and plays a pick or drop animation. A drop also spawns walkers at the doors. While
 * parked, Update holds the brake and pins the bus to the copied marker pose instead of reading
 * input, until pickDone clears the parked state; dropDone tells the HUD after a delay.
 * PassengerEnterAI instances raise numberOfPassengers as they board, and the next drop spawns that
 * many.
 */
using UnityEngine;
using System.Collections;

public class DriveScript : MonoBehaviour {
	
	public GameObject boarded;
	/// <summary>
	/// Indices 0 and 1 hold the steering colliders, 2 and 3 the driven colliders, 4 to 7 the meshes
	/// spun from collider 2's rpm, and 8 and 9 the meshes turned by steer, so the array needs at
	/// least ten entries.
	/// </summary>
	public  Transform[] wheels;
	public GameObject tailLights;
	public GameObject reverseLights;
	public GameObject CameraTarget;
	public float enginePower = 30.0f;
	public float maxSteer = 25.0f;
	public float divider = 10f;
	public GameObject forntDoor;
	public GameObject backDoor;
	public bool isBusParked;
	public GameObject ending;
	
	public GameObject passengers;
	public GameObject passengerObj;
	
	/// <summary>
	/// Counts boarded passengers: PassengerEnterAI increments it, and dropPassenger spawns this
	/// many.
	/// </summary>
	public int numberOfPassengers;
	
	
	//inout variables
	public float engineStart;
	public float power;
	public float brake;
	public float steer;
	public float busSpeed;
	public bool raceOn;
	public float accelerator;
	public Vector3 centerOfMass;
	
	private RaycastHit hit;
	private Ray myRay;
	/// <summary>
	/// Empty object created in Start that takes the pose of the last marker hit, so the bus can
	/// still be held there after the marker is deactivated.
	/// </summary>
	private GameObject parkingPosition;
	
	public GameObject hudCameraObj;
	public HudCameraScript hudScript;
	private int index;
	
	private int Platform;
	
	private GameObject gameplay;
	
	void Start ()
	{
		
		ending.SetActive(false);
		
		// Vehicle choices 1 to 4 set the engine power. Any other stored value, including 0 when
		// the key is unset, keeps the Inspector value.
		if(PlayerPrefs.GetInt("Vehicle") == 1)
		{
			enginePower = 11.0f;
			index = 0;
		}
		
		if(PlayerPrefs.GetInt("Vehicle") == 2)
		{
			enginePower = 15.0f;
			index = 1;
		}
		
		if(PlayerPrefs.GetInt("Vehicle") == 3)
		{
			enginePower = 20.0f;
			index = 2;
		}
		
		if(PlayerPrefs.GetInt("Vehicle") == 4)
		{
			enginePower = 22.0f;
			index = 3;
		}
		
		isBusParked = false;
		parkingPosition = new GameObject();
		
		
		// Stored as an int so that inputVechicleDriveFunction can tell editor runs, which read the
		// keyboard, from other platforms.
		Platform = (int)Application.platform;
		
		hudCameraObj = GameObject.Find("Hud Camera");
		hudScript = (HudCameraScript)hudCameraObj.GetComponent("HudCameraScript");
		
		passengers = GameObject.FindGameObjectWithTag("Passengers");
	}
	
	void Update()
	{
		
		// Reassigned every frame, so a runtime change to centerOfMass applies on the next frame.
		rigidbody.centerOfMass = centerOfMass;
		rayCastFunction();
		
		
		if(!isBusParked)
		{
			settingVechicelObjects();
			inputVechicleDriveFunction();
		}
		else
		{
			applyBreak();
			// Overwriting the pose every frame keeps the bus on the marker however physics pushes
			// it.
			transform.position = parkingPosition.transform.position;
			transform.rotation = parkingPosition.transform.rotation;
		}	
		
	}
	
	
	
	public void rayCastFunction()
	{
		
		Vector3 up = transform.TransformDirection(Vector3.up);
		Vector3 fwd = transform.TransformDirection(Vector3.forward);
		
		// Only the collider directly below the bus origin is checked, so a marker fires when the
		// bus drives over it.
		if (Physics.Raycast (transform.position, -up, out hit)) {
			Debug.DrawLine (transform.position, hit.point, Color.red);
			
			if(hit.collider.gameObject.tag == "StartPoint")
			{
				parkingPosition.transform.position = hit.collider.gameObject.transform.position;
				parkingPosition.transform.rotation = hit.collider.gameObject.transform.rotation;
				// Deactivating the marker stops the ray from hitting it on the next frame, so each
				// stop fires once.
				hit.collider.gameObject.SetActive(false);
				ending.SetActive(true);
				
				// Both tweens start now and differ only in delay: boarded slides to x 0 seven
				// seconds after arrival, then back to x -8 two seconds later.
				iTween.MoveTo(boarded,iTween.Hash("x",0f,
			 										"easeType",iTween.EaseType.easeOutBack,
			 										"loopType",iTween.LoopType.none,
			 										"time",1.0f,
			 										"delay",7.0f));
			 									
				iTween.MoveTo(boarded,iTween.Hash("x",-8f,
			 										"easeType",iTween.EaseType.easeInBack,
			 										"loopType",iTween.LoopType.none,
			 										"time",1.0f,
			 										"delay",9.0f));
			 												
				isBusParked = true;
				// Turns the camera target 160 degrees so the following camera swings round during
				// the stop; pickDone sets it back to zero.
				CameraTarget.transform.localRotation = Quaternion.Euler(0,160f,0);
				applyBreak();
				
				transform.animation.Play("Passenger Pick");
				
			}
			
			if(hit.collider.gameObject.tag == "EndPoint")
			{
				parkingPosition.transform.position = hit.collider.gameObject.transform.position;
				parkingPosition.transform.rotation = hit.collider.gameObject.transform.rotation;
				hit.collider.gameObject.SetActive(false);
				isBusParked = true;
				CameraTarget.transform.localRotation = Quaternion.Euler(0,160f,0);
				applyBreak();
				
				transform.animation.Play("Passenger Drop");
				transform.collider.isTrigger = true;
				
				dropPassenger();

			}

		}
	
	}
	
	public void settingVechicelObjects()
	{
	
		
		if(accelerator == -1)
		{
			reverseLights.SetActive(true);
		}
		else
		{
			reverseLights.SetActive(false);
		}
		
		
	}
	
	
	public void inputVechicleDriveFunction()
	{
		// Outside the editor, power stays zero until engineStart is nonzero. For example,
		// accelerator 1 × enginePower 22 × engineStart 1 gives 22.
		power = (accelerator*enginePower)*engineStart;
		
		
		
		
		// In the editor, the keyboard axes replace power and steer, space brakes, and full reverse
		// input lights the reverse lamps.
		if(Platform==(int)RuntimePlatform.WindowsEditor || Platform==(int)RuntimePlatform.OSXEditor)
		{
			power = Input.GetAxis("Vertical") * enginePower;
			steer = Input.GetAxis("Horizontal") * maxSteer;
			
		
			if(Input.GetKey("space"))
			{
				applyBreak();
			}
			else
			{
				releaseBreak();
			}
			
			if(Input.GetAxis("Vertical") == -1)
			{
				reverseLights.SetActive(true);
			}
			else
			{
				reverseLights.SetActive(false);
			}	
		
		}
		
		getWheel(8).transform.localRotation = Quaternion.Euler(0, steer, 0);
		getWheel(9).transform.localRotation = Quaternion.Euler(0, steer, 0);
			
			
		// Braking zeroes motor torque on driven colliders 2 and 3, so brake and throttle never act
		// together.
		if(brake > 0 )
		{
			GetCollider(0).brakeTorque = brake;
			GetCollider(1).brakeTorque = brake;
			
			GetCollider(2).brakeTorque = brake;
			GetCollider(3).brakeTorque = brake;
				
			GetCollider(2).motorTorque = 0;
			GetCollider(3).motorTorque = 0;
		}
		else
		{
			GetCollider(0).brakeTorque = 0;
			GetCollider(1).brakeTorque = 0;
			
			GetCollider(2).brakeTorque = 0;
			GetCollider(3).brakeTorque = 0;
				
			GetCollider(2).motorTorque = power;
			GetCollider(3).motorTorque = power;
		}
		
		busSpeed = GetCollider(2).rpm;
		
		GetCollider(0).steerAngle = steer;
		GetCollider(1).steerAngle = steer;
		
		
		// rpm × 6 turns revolutions per minute into degrees per second (360/60). At 100 rpm each
		// mesh turns 600 degrees a second, scaled by the frame time.
		getWheel(4).transform.Rotate(GetCollider(2).rpm*6* Time.deltaTime, 0, 0);
		getWheel(5).transform.Rotate(GetCollider(2).rpm*6* Time.deltaTime, 0, 0);
		getWheel(6).transform.Rotate(GetCollider(2).rpm*6* Time.deltaTime, 0, 0);
		getWheel(7).transform.Rotate(GetCollider(2).rpm*6* Time.deltaTime, 0, 0);
		
	}
	
	public void applyBreak()
	{
		// Brake torque scales with mass: a body of 2000 gets 100.
		brake = rigidbody.mass * 0.05f;
		tailLights.SetActive(true);	
	}
	
	public void releaseBreak()
	{
		brake = 0;
		tailLights.SetActive(false);
	}
	
	void OnTriggerEnter(Collider other) {
		
	}
	
	public void pickDone()
	{
		// Returns control to driving and tells the HUD that the start stop is finished.
		isBusParked = false;
		hudScript.startposition = true;
		CameraTarget.transform.localRotation = Quaternion.Euler(0,0,0);
		
		
	}
	
	public void dropDone()
	{
		
		// Starts najam by name, which sets the HUD's endPosition after seven seconds.
		StartCoroutine("najam");

	}
	
	public void pickPassengers()
	{
		// Every child of the Passengers object must carry PassengerEnterAI; setting isBusArrive
		// starts each one walking.
		for(int i=0;i<passengers.transform.childCount;i++)
		{
				passengers.transform.GetChild(i).transform.GetComponent<PassengerEnterAI>().isBusArrive = true;
		}
	}
	
	public void dropPassenger()
	{
			
		for(int i=0;i<numberOfPassengers;i++)
		{	
			// Spawns are 3 seconds apart, so the third passenger appears at 6 seconds.
			StartCoroutine(WaitAndGeneratePassenger(3.0f*i));
		}
		
	}
	
	public IEnumerator WaitAndGeneratePassenger(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		generatePassenger();
	}
	
	public void generatePassenger()
	{
		GameObject passenger = Instantiate(passengerObj);
		// Integer Random.Range excludes its upper bound, so 1 comes up one time in four and most
		// passengers leave by the back door.
		if(Random.Range(1,5)==1)
		{
			passenger.transform.position = forntDoor.transform.position;
		}
		else
		{
			passenger.transform.position = backDoor.transform.position;
		}
		
		int rndIndex;
		rndIndex = Random.Range(1,4);
		
		switch(rndIndex)
		{
			case 1:
			break;
			
			case 2:
			break;
			
			case 3:
			break;
			
			case 4:
			break;
		}
        
		passenger.SetActive(true);
		
	}
	
	
	void OnCollisionEnter(Collision collision)
	{
		if(collision.gameObject.tag == "Hardle")
		{
			Handheld.Vibrate();
		}
		
		if(collision.gameObject.tag == "Passengers")
		{
			
		}
		
	}
	
	GameObject getWheel(int n)
	{
		return wheels[n].gameObject;
	}
	
	WheelCollider GetCollider(int n) {
	// Reads the WheelCollider on the same entry of wheels, so entries 0 to 3 must carry one.
	return (WheelCollider)wheels[n].transform.gameObject.GetComponent(typeof(WheelCollider));
	}
	
	IEnumerator najam()
	{
		yield return new WaitForSeconds(7.0f);
		hudScript.endPosition = true;
		StopCoroutine("najam");
	}
	
}
