// Stand-in for iTween, the third-party Unity tweening library: MoveTo along x, as DriveScript calls it. Each
// tween is a component of its object.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {

	public enum EaseType { easeOutBack, easeInBack }
	public enum LoopType { none }

	float x, time, start, from = float.NaN;
	EaseType easeType;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for(int i=0;i<args.Length;i+=2)
			hash[args[i]] = args[i+1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.x = (float)args["x"];
		tween.time = (float)args["time"];
		tween.start = Time.time + (float)args["delay"];
		tween.easeType = (iTween.EaseType)args["easeType"];
	}

	void Update()
	{
		if(Time.time < start)
			return;
		if(float.IsNaN(from))
			from = transform.position.x;
		float p = Mathf.Clamp01((Time.time - start) / time), s = 1.70158f;
		// easeOutBack overshoots the goal and settles; easeInBack first pulls back from it.
		float e = easeType == EaseType.easeOutBack ? (p-1)*(p-1)*((s+1)*(p-1)+s)+1 : p*p*((s+1)*p-s);
		Vector3 position = transform.position;
		position.x = p >= 1 ? x : from + (x - from) * e;
		transform.position = position;
		if(p >= 1)
			enabled = false;
	}
}
