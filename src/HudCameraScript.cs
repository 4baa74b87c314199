using UnityEngine;

/// <summary>
/// The HUD's flags: DriveScript sets startposition when the pick-up is done and endPosition after the drop-off.
/// </summary>
public class HudCameraScript : MonoBehaviour {

	public bool startposition;
	public bool endPosition;
}
