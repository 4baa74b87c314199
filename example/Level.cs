// Plays Unity's part: lays out the level and drives the bus as a player and the physics would.
using System;
using System.Linq;
using UnityEngine;

public class Level
{
	/// <summary>
	/// template is the inactive passenger that drive.passengerObj also points to; the drop-off test
	/// checks that it stays inactive and unmoved.
	/// </summary>
	public GameObject bus, cam, sign, startPoint, endPoint, template;
	public manmovement man;
	public DriveScript drive;
	public Transform group;

	/// <summary>
	/// Builds a named, tagged object. The parent is set before localPosition, and the stub's parent
	/// setter keeps the world pose, so x, y and z end up relative to the parent. With solid, the
	/// object also gets a 1 × 2 × 1 box collider.
	/// </summary>
	static GameObject Make(string name, float x, float y, float z, Transform parent = null, string tag = "Untagged", bool solid = false)
	{
		GameObject g = new GameObject(name) { tag = tag };
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		if (solid)
			g.AddComponent<Collider>().size = new Vector3(1, 2, 1);
		return g;
	}

	/// <summary>
	/// The person is a solid object made into a trigger, so overlapping it sends OnTriggerEnter
	/// instead of OnCollisionEnter. Its child named Body holds the clip, and the script T sits on
	/// the person itself.
	/// </summary>
	static T Person<T>(string name, float x, float z, Transform parent, string clip) where T : MonoBehaviour, new()
	{
		GameObject person = Make(name, x, 0, z, parent, "Untagged", true);
		person.GetComponent<Collider>().isTrigger = true;
		Make("Body", 0, 0, 0, person.transform).AddComponent<Animation>().AddClip(clip);
		return person.AddComponent<T>();
	}

	public Level(int vehicle)
	{
		// Clears the static scene first, so building a second Level, as the tests do, drops every
		// object, routine and input of the first one.
		PlayerLoop.Clear();
		// The value is stored before the first frame, which is when the stub calls each script's
		// Start.
		PlayerPrefs.SetInt("Vehicle", vehicle);
		Make("Hud Camera", 0, 0, 0).AddComponent<HudCameraScript>();
		bus = Make("Bus", 0, 1, 0);
		bus.AddComponent<Collider>().size = new Vector3(2.5f, 2, 10);
		bus.AddComponent<Rigidbody>().mass = 2000;
		Animation clips = bus.AddComponent<Animation>();
		// Clip events call methods of the bus's scripts at clip time: pickPassengers at 0.5 s and
		// pickDone at 10.5 s after that clip starts, and dropDone at 1 s.
		clips.AddClip("Passenger Pick", (0.5f, "pickPassengers"), (10.5f, "pickDone"));
		clips.AddClip("Passenger Drop", (1, "dropDone"));
		drive = bus.AddComponent<DriveScript>();
		// Off the centre line, out of the downward ray.
		drive.wheels = Enumerable.Range(0, 10).Select(i => Make("Wheel " + i, i % 2 * 2.4f - 1.2f, -0.5f, i < 2 || i > 7 ? 3 : -3, bus.transform).transform).ToArray();
		// Only the first four wheels get a WheelCollider. Drive sets rpm on these four, and the
		// tests read torque and brakes from them.
		foreach (Transform wheel in drive.wheels.Take(4))
			wheel.gameObject.AddComponent<WheelCollider>();
		drive.tailLights = Make("Tail Lights", 0, 0, -5, bus.transform);
		drive.tailLights.SetActive(false);
		drive.reverseLights = Make("Reverse Lights", 0, 0, -5, bus.transform);
		drive.CameraTarget = Make("Camera Target", 0, 1, 0, bus.transform, "CameraTarget");
		// Only the front door is solid and tagged Door, which is the tag the waiting passengers
		// are given as their target.
		drive.forntDoor = Make("Front Door", 1.3f, 0, 4, bus.transform, "Door", true);
		drive.backDoor = Make("Back Door", 1.3f, 0, -3, bus.transform);
		drive.ending = Make("Ending", 0, 0, 0);
		drive.boarded = Make("Boarded", -8, 0, 0);
		drive.centerOfMass = new Vector3(0, -0.5f, 0);
		drive.engineStart = drive.accelerator = 1;
		drive.steer = 5;

		// The waiting passengers below end up at world x 5, y 1 and z 38, 40 and 42.
		group = Make("Passengers", 5, 1, 40, null, "Passengers").transform;
		for (int i = 0; i < 3; i++)
		{
			PassengerEnterAI waiting = Person<PassengerEnterAI>("Waiting " + i, 0, i * 2 - 2, group, "policeanim");
			waiting.speed = 3;
			waiting.targetTagName = "Door";
		}
		PassengerExitAI leaving = Person<PassengerExitAI>("Passenger", 20, 0, null, "poilceanim");
		leaving.targetTagName = "Exit";
		drive.passengerObj = template = leaving.gameObject;
		template.SetActive(false);
		Make("Exit", 20, 0, 80, null, "Exit", true);
		// The bus box is 10 long and this one is 1, so they overlap once |dz| < 5.5, that is, when
		// the bus passes z 14.5. This happens in frame 88 of driving, about 1.47 s in.
		Make("Hardle", 0, 0.5f, 20, null, "Hardle", true);
		startPoint = Make("Start Point", 0, 0, 40, null, "StartPoint");
		endPoint = Make("End Point", 0, 0, 80, null, "EndPoint");
		// Both stop boxes get the same 4 × 0.2 × 2 size. The bus box first overlaps the start box
		// once the bus's z passes 34 (|dz| < 6).
		startPoint.AddComponent<Collider>().size = endPoint.AddComponent<Collider>().size = new Vector3(4, 0.2f, 2);

		cam = Make("Main Camera", 0, 3, -25);
		cam.AddComponent<SmoothFollowCSharp>();
		man = Make("Man", -5, 0, 0).AddComponent<manmovement>();
		man.gameObject.AddComponent<Animation>().AddClip("policeanim2");
		man.animation.Play("policeanim2");
		man.target = Make("Man Target", -5, 0, 6).transform;
		man.speed = 1;
		man.cam = cam;
		// The bus and its Engine and Horn children each get an AudioSource; the intro test expects
		// all three to be enabled after the walk.
		man.driveObj = new[] { bus, Make("Engine", 0, 0, 0, bus.transform), Make("Horn", 0, 0, 0, bus.transform) };
		foreach (GameObject sound in man.driveObj)
			sound.AddComponent<AudioSource>();
		sign = Make("Sign", -3, 0, 5);
		sign.AddComponent<destroy>().destrong = sign;
	}

	// 10 m/s while not parked.
	public void Drive(float seconds)
	{
		// The frame count is rounded, so 8.05 s gives 483 frames. The bus is placed before
		// PlayerLoop.Run, so that frame's overlap checks and scripts see the new position. x and y
		// are reset on every frame, so only z changes while driving.
		for (int n = (int)Math.Round(seconds * 60); n > 0; n--)
		{
			if (!drive.isBusParked)
				bus.transform.position = new Vector3(0, 1, bus.transform.position.z + 10 / 60f);
			foreach (Transform wheel in drive.wheels.Take(4))
				wheel.GetComponent<WheelCollider>().rpm = drive.isBusParked ? 0 : 190;
			PlayerLoop.Run(1 / 60f);
		}
	}
}
