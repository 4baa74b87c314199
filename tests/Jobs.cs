/*
 * Checks with xUnit what DriveScript and the passenger scripts do in the scene that Level builds,
 * by running the stub PlayerLoop frame by frame. Each test gets a fresh Level for vehicle 2 from
 * the field initializer. Because Level's constructor clears the static scene, tests stay apart as
 * long as they run one after another, which is how xUnit runs tests within one class. Frame
 * advances time without moving the bus, while Until and Level.Drive move it at 10 m/s, so a test
 * picks one or the other depending on whether it needs the route. Expected times are mostly
 * counted from the moment the bus parks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class Jobs
{
	Level level = new Level(2);
	DriveScript drive => level.drive;
	WheelCollider Wheel(int i) => drive.wheels[i].GetComponent<WheelCollider>();
	PassengerExitAI[] Leaving() => Object.FindObjectsOfType<PassengerExitAI>();
	void Frame() => PlayerLoop.Run(1 / 60f);
	/// <summary>
	/// Steps one frame of driving at a time with no frame limit, so it returns only once done
	/// holds.
	/// </summary>
	void Until(System.Func<bool> done) { while (!done()) level.Drive(1 / 60f); }
	/// <summary>
	/// Parks at the start stop, then drives 11 s, which is longer than the 10.55 s after which
	/// PickUpStop sees the bus leave. It then waits for the bus to park again at the end stop.
	/// </summary>
	void ToEndStop() { Until(() => drive.isBusParked); level.Drive(11); Until(() => drive.isBusParked); }

	/// <summary>
	/// Maps vehicle numbers 1 to 5 to the enginePower the script is expected to hold after the
	/// first frame.
	/// </summary>
	[Theory, InlineData(1, 11), InlineData(2, 15), InlineData(3, 20), InlineData(4, 22), InlineData(5, 30)]
	public void VehicleChoice(int vehicle, float power)
	{
		level = new Level(vehicle);
		Frame();
		Assert.Equal(power, drive.enginePower);
		Assert.False(drive.ending.activeSelf);
	}

	[Fact]
	public void TouchDrive()
	{
		// Frame does not move the bus, so this rpm stays as set. With accelerator 1 and steer 5
		// from Level, the expected results are torque 15, steer angle 5, wheel 9 turned 5° about y
		// and wheel 7 rolled 10° about x.
		Wheel(2).rpm = 100;
		Frame();
		Assert.Equal(15, Wheel(3).motorTorque);
		Assert.Equal(5, Wheel(1).steerAngle);
		Assert.Equal(5, drive.wheels[9].eulerAngles.y, 3);
		Assert.Equal(10, drive.wheels[7].eulerAngles.x, 3);
		Assert.False(drive.reverseLights.activeSelf);
		drive.accelerator = -1;
		Frame();
		Assert.Equal(-15, Wheel(2).motorTorque);
		Assert.True(drive.reverseLights.activeSelf);
		drive.engineStart = 0;
		Frame();
		Assert.Equal(0, Wheel(2).motorTorque);
	}

	[Fact]
	public void KeyboardDrive()
	{
		// Off the handheld platform, the script is expected to read Input: Vertical -1 gives
		// torque -15, and Horizontal 0.5 gives a steer angle of 12.5.
		Application.platform = RuntimePlatform.WindowsEditor;
		Input.axes["Vertical"] = -1;
		Input.axes["Horizontal"] = 0.5f;
		Frame();
		Assert.Equal(-15, Wheel(2).motorTorque);
		Assert.Equal(12.5f, Wheel(0).steerAngle);
		Assert.True(drive.reverseLights.activeSelf);
		Input.axes["Vertical"] = -0.5f;
		// Space is expected to set the brake to 100 and turn the reverse lights off even though
		// Vertical is still negative; releasing it returns the brake to 0.
		Input.keys.Add("space");
		Frame();
		Assert.Equal(100, drive.brake);
		Assert.False(drive.reverseLights.activeSelf);
		Input.keys.Clear();
		Frame();
		Assert.Equal(0, drive.brake);
	}

	[Fact]
	public void Brakes()
	{
		drive.applyBreak();
		Frame();
		Assert.True(drive.tailLights.activeSelf);
		Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(100, Wheel(i).brakeTorque));
		Assert.Equal(0, Wheel(3).motorTorque);
		drive.releaseBreak();
		Frame();
		Assert.False(drive.tailLights.activeSelf);
		Assert.Equal(0, Wheel(0).brakeTorque);
		Assert.Equal(15, Wheel(3).motorTorque);
	}

	[Fact]
	public void PickUpStop()
	{
		Until(() => drive.isBusParked);
		Assert.True(drive.transform.position == level.startPoint.transform.position);
		Assert.False(level.startPoint.activeSelf);
		Assert.True(drive.ending.activeSelf);
		Assert.Equal(160, drive.CameraTarget.transform.localRotation.eulerAngles.y, 3);
		// Timeline after parking: boarded stays at x 0 through 8.05 s and is at -8 by 10.05 s. By
		// 10.55 s the bus has left, the HUD start flag is set and the camera target has turned
		// back from 160° to 0.
		level.Drive(8.05f);
		Assert.Equal(0, drive.boarded.transform.position.x);
		level.Drive(2);
		Assert.Equal(-8, drive.boarded.transform.position.x);
		level.Drive(0.5f);
		Assert.False(drive.isBusParked);
		Assert.True(drive.hudScript.startposition);
		Assert.Equal(0, drive.CameraTarget.transform.localRotation.eulerAngles.y);
	}

	[Fact]
	public void Boarding()
	{
		Until(() => drive.isBusParked);
		// Ten seconds after parking, all three waiting passengers are expected to be gone and
		// counted aboard.
		level.Drive(10);
		Assert.Empty(Object.FindObjectsOfType<PassengerEnterAI>());
		Assert.Equal(3, drive.numberOfPassengers);
	}

	[Fact]
	public void DropOff()
	{
		Vector3 template = level.template.transform.position;
		ToEndStop();
		Assert.True(drive.transform.position == level.endPoint.transform.position);
		Assert.True(drive.collider.isTrigger);
		float stop = Time.time;
		string Seen(float t)
		{
			// Drives to t seconds after the stop, measured from the current time, so calls must
			// come in rising order of t.
			level.Drive(stop + t - Time.time);
			return Leaving().Length + (Leaving().Any(p => new[] { drive.forntDoor, drive.backDoor }.Any(d => (p.transform.position - d.transform.position).magnitude < 0.5f)) ? " at a door" : "");
		}
		// One passenger steps out every 3 s, and each is first seen within 0.5 m of a door. For
		// example, at 3.1 s the second passenger is at a door, and by 5.9 s it has walked away.
		Assert.Equal(new[] { "0", "1 at a door", "1", "2 at a door", "2", "3 at a door" }, new[] { 0, 0.1f, 2.9f, 3.1f, 5.9f, 6.1f }.Select(Seen));
		// The passengers are copies, so the template is expected to stay inactive where Level put
		// it.
		Assert.True(!level.template.activeSelf && level.template.transform.position == template);
		Seen(7.9f);
		Assert.False(drive.hudScript.endPosition);
		// The HUD end flag is expected to turn on between 7.9 and 8.1 s after the stop.
		Seen(8.1f);
		Assert.True(drive.hudScript.endPosition);
	}

	[Fact]
	public void DropOffOfNone()
	{
		// Dropping off before anyone has boarded is expected to create no passenger.
		drive.dropPassenger();
		PlayerLoop.Run(1);
		Assert.Empty(Leaving());
	}

	[Fact]
	public void SteppingOff()
	{
		// The template's speed of 5 is expected not to carry over: the copy walks at 2, with its
		// Body clip playing at speed 1.5.
		level.template.GetComponent<PassengerExitAI>().speed = 5;
		ToEndStop();
		level.Drive(0.1f);
		PassengerExitAI person = Leaving().Single();
		Assert.Equal(2, person.speed);
		Assert.Equal(1.5f, person.transform.GetChild(0).animation["poilceanim"].speed);
		level.Drive(12);
		// Within 12 s the passenger is expected to reach the Exit, to within 1.5 m, and be
		// deactivated.
		Assert.False(person.gameObject.activeSelf);
		Assert.True((person.transform.position - GameObject.FindGameObjectWithTag("Exit").transform.position).magnitude < 1.5f);
	}

	[Fact]
	public void Obstacle()
	{
		// The bus meets the Hardle at about 1.47 s (bus z 14.5), which gives one vibration, and no
		// more vibrations are expected up to the stop.
		level.Drive(2.5f);
		Assert.Equal(1, Handheld.vibrations);
		Until(() => drive.isBusParked);
		Assert.Equal(1, Handheld.vibrations);
	}

	[Fact]
	public void FollowCamera()
	{
		// Turned 90° about y, the bus faces +x. The camera is expected to sit 25 m behind the
		// target on -x and 1.5 m above it, looking along a line of length sqrt(25² + 1.5²) ≈
		// 25.045.
		drive.transform.rotation = Quaternion.Euler(0, 90, 0);
		PlayerLoop.Run(14);
		Transform cam = level.cam.transform;
		Assert.True((drive.CameraTarget.transform.position + new Vector3(-25, 1.5f, 0) - cam.position).magnitude < 0.01f);
		Assert.True((cam.rotation * Vector3.forward * 25.045f - new Vector3(25, -1.5f, 0)).magnitude < 0.01f);
	}

	[Fact]
	public void TimedRemoval()
	{
		// Find skips destroyed objects, so the sign is expected to disappear between 9.9 and 10.1
		// s.
		PlayerLoop.Run(9.9f);
		Assert.NotNull(GameObject.Find("Sign"));
		PlayerLoop.Run(0.2f);
		Assert.Null(GameObject.Find("Sign"));
	}

	[Fact]
	public void IntroWalk()
	{
		// The man walks with his clip playing. By 9.9 s he stands at his target with the clip
		// stopped and the camera and bus sound still off, and by 10.1 s the camera and all three
		// sound sources are on.
		PlayerLoop.Run(3);
		Assert.True(level.man.animation.IsPlaying("policeanim2"));
		PlayerLoop.Run(6.9f);
		Assert.True(level.man.transform.position == new Vector3(-5, 0, 6) && !level.man.animation.IsPlaying("policeanim2"));
		Assert.False(level.cam.activeSelf || drive.GetComponent<AudioSource>().enabled);
		PlayerLoop.Run(0.2f);
		Assert.True(level.cam.activeSelf);
		Assert.All(level.man.driveObj, o => Assert.True(o.GetComponent<AudioSource>().enabled));
	}
}
