using UnityEngine;
using Xunit;

public class Jobs
{
	[Fact]
	public void VehicleThreeGivesEnginePowerTwenty()
	{
		PlayerLoop.Clear();
		PlayerPrefs.SetInt("Vehicle", 3);
		new GameObject("Hud Camera").AddComponent<HudCameraScript>();
		new GameObject { tag = "Passengers" };
		DriveScript drive = new GameObject("Bus").AddComponent<DriveScript>();
		drive.gameObject.AddComponent<Rigidbody>();
		drive.ending = drive.reverseLights = new GameObject();
		drive.wheels = new Transform[10];
		for (int i = 0; i < 10; i++)
		{
			drive.wheels[i] = new GameObject().transform;
			drive.wheels[i].gameObject.AddComponent<WheelCollider>();
		}
		PlayerLoop.Run(1 / 60f);
		Assert.Equal(20, drive.enginePower);
	}
}
