// The start: what a player would see each second.
using System;
using System.Linq;
using UnityEngine;

// The first argument picks the vehicle, and 1 is used when none is given; int.Parse throws on text
// that is not a number.
Level level = new Level(args.Length > 0 ? int.Parse(args[0]) : 1);
DriveScript drive = level.drive;
// There are 34 one-second steps of 60 frames each, with one status line printed per step.
for (int second = 0; second < 34; second++)
{
	level.Drive(1);
	// Torque is read from wheel 2, one of the four wheels with a WheelCollider; the boarding and
	// stepping-off counts include only active objects.
	Console.WriteLine($"{Time.time,2:F0}s bus {drive.transform.position} power {drive.enginePower} torque {drive.wheels[2].GetComponent<WheelCollider>().motorTorque}"
		+ $" steer {drive.steer} tail {drive.tailLights.activeSelf} parked {drive.isBusParked} boarded x {drive.boarded.transform.position.x:F1}"
		+ $" | boarding {UnityEngine.Object.FindObjectsOfType<PassengerEnterAI>().Count(p => p.isBusArrive)} aboard {drive.numberOfPassengers}"
		+ $" stepping off {string.Join(" ", UnityEngine.Object.FindObjectsOfType<PassengerExitAI>().Select(p => p.transform.position))}"
		+ $" | camera {(level.cam.activeSelf ? level.cam.transform.position.ToString() : "off")} sound {drive.GetComponent<AudioSource>().enabled}"
		+ $" | hud {drive.hudScript.startposition}/{drive.hudScript.endPosition} vibrations {Handheld.vibrations} sign {(level.sign ? "up" : "gone")}");
}
