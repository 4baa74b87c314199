// Stand-in for the Unity engine: what the scripts call and a host needs. No renderer, no physics solver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 up => new(0, 1, 0);
	public static Vector3 forward => new(0, 0, 1);
	public float this[int i] => i == 0 ? x : i == 1 ? y : z;
	public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
	{
		float m = (target - current).magnitude;
		return m <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / m);
	}
	public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

public struct Quaternion
{
	const float D = (float)Math.PI / 180;
	N.Quaternion q;
	Quaternion(N.Quaternion q) { this.q = q; }
	public static Quaternion identity => new(N.Quaternion.Identity);
	// Unity's order: z, then x, then y.
	public static Quaternion Euler(float x, float y, float z) => new(N.Quaternion.CreateFromYawPitchRoll(y * D, x * D, z * D));
	public static Quaternion LookRotation(Vector3 forward) => forward.magnitude < 1e-5f ? identity
		: Euler((float)-Math.Asin(forward.y / forward.magnitude) / D, (float)Math.Atan2(forward.x, forward.z) / D, 0);
	public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new(N.Quaternion.Slerp(a.q, b.q, Mathf.Clamp01(t)));
	public static Quaternion Inverse(Quaternion a) => new(N.Quaternion.Inverse(a.q));
	public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
	public static Vector3 operator *(Quaternion a, Vector3 v)
	{
		N.Vector3 r = N.Vector3.Transform(new(v.x, v.y, v.z), a.q);
		return new Vector3(r.X, r.Y, r.Z);
	}
	public Vector3 eulerAngles
	{
		get
		{
			Vector3 f = this * Vector3.forward, r = this * new Vector3(1, 0, 0), u = this * Vector3.up;
			return new Vector3(Deg(Math.Asin(Math.Clamp(-f.y, -1, 1))), Deg(Math.Atan2(f.x, f.z)), Deg(Math.Atan2(r.y, u.y)));
		}
	}
	static float Deg(double radians) => (float)((radians / D % 360 + 360) % 360);
}

public static class Mathf
{
	public static float Clamp01(float t) => Math.Clamp(t, 0f, 1f);
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static float LerpAngle(float a, float b, float t)
	{
		float d = ((b - a) % 360 + 360) % 360;
		return Lerp(a, d > 180 ? a + d - 360 : a + d, t);
	}
}

public struct Color { public static Color red; }
public struct Ray { }
public struct RaycastHit { public Collider collider; public Vector3 point; }
public class Collision { public GameObject gameObject; }
public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, Android = 11 }
/// <summary>
/// The platform is a plain field that starts as Android and is reset to Android by
/// PlayerLoop.Clear, and tests set it; Unity instead reports the platform that is actually running.
/// </summary>
public static class Application { public static RuntimePlatform platform = RuntimePlatform.Android; }
/// <summary>
/// deltaTime is fixed at 1/60 s in this stub, whereas Unity's varies from frame to frame.
/// </summary>
public static class Time { public static float time, deltaTime = 1 / 60f; }
/// <summary>
/// Draws nothing, unlike Unity, which draws the line in the Scene view.
/// </summary>
public static class Debug { public static void DrawLine(Vector3 start, Vector3 end, Color color) { } }
public static class Random { public static int Range(int min, int max) => System.Random.Shared.Next(min, max); }

/// <summary>
/// Vibrate only counts calls in vibrations, which the host and tests read; Unity vibrates the
/// device.
/// </summary>
public static class Handheld { public static int vibrations; public static void Vibrate() => vibrations++; }

public static class PlayerPrefs
{
	static Dictionary<string, int> ints = new();
	/// <summary>
	/// Values live only in memory for the current process, while Unity's PlayerPrefs persist
	/// between runs.
	/// </summary>
	public static int GetInt(string key) => ints.GetValueOrDefault(key);
	public static void SetInt(string key, int value) => ints[key] = value;
}

// The host sets the input.
public static class Input
{
	public static Dictionary<string, float> axes = new();
	public static HashSet<string> keys = new();
	/// <summary>
	/// Returns the value the host set, unsmoothed, and 0 for an axis that was never set. Unity
	/// smooths keyboard axes and throws for an axis that is not defined.
	/// </summary>
	public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
	public static bool GetKey(string name) => keys.Contains(name);
}

public class Object
{
	public string name;
	internal float destroyAt = float.MaxValue;
	public static implicit operator bool(Object o) => o != null && o.destroyAt > Time.time;
	/// <summary>
	/// Destroy only records a time: the object stays in the scene list and from then on reads as
	/// false, inactive and not findable, whereas Unity actually removes it.
	/// </summary>
	public static void Destroy(GameObject obj, float t) => obj.destroyAt = Math.Min(obj.destroyAt, Time.time + t);
	public static T[] FindObjectsOfType<T>() where T : Component => PlayerLoop.Live<T>().ToArray();
	/// <summary>
	/// Components are copied field by field, so references held by a clone's scripts still point at
	/// the original's objects. Unity remaps references that point inside the cloned hierarchy.
	/// </summary>
	public static GameObject Instantiate(GameObject original) => original.Clone(null);
}

public class GameObject : Object
{
	internal static List<GameObject> all = new();
	internal List<Component> components = new();
	public string tag = "Untagged";
	public bool activeSelf = true;
	public Transform transform;

	public GameObject(string name = "New Game Object")
	{
		this.name = name;
		transform = AddComponent<Transform>();
		all.Add(this);
	}

	public GameObject gameObject => this;
	public bool activeInHierarchy => activeSelf && this && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
	public void SetActive(bool value) => activeSelf = value;
	public T AddComponent<T>() where T : Component, new()
	{
		T c = new T { gameObject = this };
		components.Add(c);
		return c;
	}
	public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
	public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
	public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

	internal GameObject Clone(Transform parent)
	{
		GameObject g = new GameObject(parent ? name : name + "(Clone)") { tag = tag, activeSelf = activeSelf };
		g.transform.parent = parent;
		g.transform.position = transform.position;
		g.transform.rotation = transform.rotation;
		foreach (Component c in components.Where(c => !(c is Transform)))
		{
			Component k = c.Copy();
			k.gameObject = g;
			g.components.Add(k);
			if (k is MonoBehaviour m)
				m.started = false;
		}
		foreach (Transform child in transform.children)
			child.gameObject.Clone(g.transform);
		return g;
	}
}

public class Component : Object
{
	public GameObject gameObject;
	public Transform transform => gameObject.transform;
	public Rigidbody rigidbody => GetComponent<Rigidbody>();
	public Animation animation => GetComponent<Animation>();
	public Collider collider => GetComponent<Collider>();
	public T GetComponent<T>() => gameObject.GetComponent<T>();
	public Component GetComponent(string type) => gameObject.GetComponent(type);
	internal virtual Component Copy() => (Component)MemberwiseClone();
}

public class Transform : Component
{
	Transform p;
	internal List<Transform> children = new();
	public Vector3 localPosition;
	public Quaternion localRotation = Quaternion.identity;

	// As in Unity, a new parent keeps the world pose.
	public Transform parent
	{
		get => p;
		set
		{
			Vector3 v = position;
			Quaternion r = rotation;
			p?.children.Remove(this);
			p = value;
			p?.children.Add(this);
			position = v;
			rotation = r;
		}
	}
	public Vector3 position
	{
		get => p == null ? localPosition : p.position + p.rotation * localPosition;
		set => localPosition = p == null ? value : Quaternion.Inverse(p.rotation) * (value - p.position);
	}
	public Quaternion rotation
	{
		get => p == null ? localRotation : p.rotation * localRotation;
		set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value;
	}
	public Vector3 eulerAngles => rotation.eulerAngles;
	public Transform root => p == null ? this : p.root;
	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];
	public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
	public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);
	public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
	public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
}

public class Behaviour : Component { public bool enabled = true; }
public class AudioSource : Behaviour { }
public class Rigidbody : Component { public float mass = 1; public Vector3 centerOfMass; }

// A box of the given size round its transform, not turned with it.
public class Collider : Component { public bool isTrigger; public Vector3 size = new(1, 1, 1); }

// rpm is what the wheel physics would report: the host sets it.
public class WheelCollider : Collider { public float motorTorque, brakeTorque, steerAngle, rpm; }

public class AnimationState
{
	public float speed = 1, time;
	internal bool playing;
	internal (float time, string method)[] events;
}

public class Animation : Behaviour
{
	Dictionary<string, AnimationState> states = new();
	public AnimationState this[string name] => states.GetValueOrDefault(name);

	// A clip whose events call a method of this object at their time while it plays.
	public void AddClip(string name, params (float time, string method)[] events) => states[name] = new AnimationState { events = events };
	public bool IsPlaying(string name) => states[name].playing;
	public void Stop(string name) => states[name].playing = false;
	public void Play(string name)
	{
		foreach (AnimationState s in states.Values.Where(s => s != states[name]))
			s.playing = false;
		if (!states[name].playing)
			states[name].time = 0;
		states[name].playing = true;
	}

	/// <summary>
	/// Clips have no length in this stub, so a playing clip runs on until something stops it; in
	/// Unity, a clip with the default wrap mode stops at its end.
	/// </summary>
	internal void Advance()
	{
		foreach (AnimationState s in states.Values.Where(s => s.playing).ToList())
		{
			float from = s.time;
			s.time += Time.deltaTime * s.speed;
			foreach (var e in s.events.Where(e => e.time >= from && e.time < s.time))
				PlayerLoop.Send(gameObject, e.method);
		}
	}

	internal override Component Copy()
	{
		Animation a = (Animation)base.Copy();
		a.states = states.ToDictionary(s => s.Key, s => new AnimationState { speed = s.Value.speed, events = s.Value.events });
		return a;
	}
}

public class MonoBehaviour : Behaviour
{
	internal bool started;
	public void StartCoroutine(IEnumerator routine) => PlayerLoop.Resume(new Routine(this, null, routine));
	public void StartCoroutine(string methodName) => PlayerLoop.Resume(new Routine(this, methodName, (IEnumerator)PlayerLoop.Call(this, methodName)));
	public void StopCoroutine(string methodName) => PlayerLoop.routines.RemoveAll(r => r.owner == this && r.name == methodName);
}

record Routine(MonoBehaviour owner, string name, IEnumerator e) { public float at; public int frame; }

public static class Physics
{
	// The nearest active collider that the ray meets, leaving out those it starts inside.
	public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
	{
		hitInfo = new RaycastHit();
		float best = float.MaxValue;
		foreach (Collider c in PlayerLoop.Live<Collider>())
		{
			Vector3 lo = c.transform.position - c.size * 0.5f, hi = lo + c.size;
			float near = 0, far = float.MaxValue;
			bool inside = true;
			for (int i = 0; i < 3; i++)
			{
				inside &= origin[i] >= lo[i] && origin[i] <= hi[i];
				float a = (lo[i] - origin[i]) / direction[i], b = (hi[i] - origin[i]) / direction[i];
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			if (!inside && near <= far && near < best)
			{
				best = near;
				hitInfo.collider = c;
				hitInfo.point = origin + direction * near;
			}
		}
		return hitInfo.collider != null;
	}

	internal static bool Overlap(Collider a, Collider b)
	{
		Vector3 d = a.transform.position - b.transform.position, s = a.size + b.size;
		return Math.Abs(d.x) * 2 < s.x && Math.Abs(d.y) * 2 < s.y && Math.Abs(d.z) * 2 < s.z;
	}
}

// What Unity's player does: the host runs the scene for some seconds in fixed frames.
public static class PlayerLoop
{
	static int frame;
	internal static List<Routine> routines = new();
	static HashSet<(Collider, Collider)> touching = new();

	public static void Clear()
	{
		GameObject.all.Clear();
		routines.Clear();
		touching.Clear();
		frame = 0;
		Time.time = 0;
		Input.axes.Clear();
		Input.keys.Clear();
		Application.platform = RuntimePlatform.Android;
		Handheld.vibrations = 0;
	}

	public static void Run(float seconds)
	{
		for (int n = (int)Math.Round(seconds / Time.deltaTime); n > 0; n--)
		{
			Time.time = ++frame * Time.deltaTime;
			// As in Unity, a script starts before its first physics message.
			List<MonoBehaviour> scripts = Live<MonoBehaviour>();
			foreach (MonoBehaviour s in scripts.Where(s => !s.started && Active(s)))
			{
				s.started = true;
				Call(s, "Start");
			}
			List<Collider> colliders = Live<Collider>();
			HashSet<(Collider, Collider)> now = new();
			// Enter messages are sent for any two overlapping colliders on different roots. Unity
			// sends them only when one of the two has a Rigidbody, and it also sends Stay and Exit
			// messages, which this stub never does.
			foreach (Collider a in colliders)
				foreach (Collider b in colliders.Where(b => b.transform.root != a.transform.root && Physics.Overlap(a, b)))
				{
					if (now.Add((a, b)) && !touching.Contains((a, b)))
					{
						if (a.isTrigger || b.isTrigger)
							Send(a.gameObject, "OnTriggerEnter", b);
						else
							Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
					}
				}
			touching = now;

			foreach (MonoBehaviour s in scripts.Where(Active))
				Call(s, "Update");
			foreach (Routine r in routines.Where(r => r.frame < frame && r.at <= Time.time + 1e-4f).ToList())
			{
				routines.Remove(r);
				Resume(r);
			}
			foreach (Animation a in Live<Animation>())
				a.Advance();
			foreach (MonoBehaviour s in scripts.Where(Active))
				Call(s, "LateUpdate");
		}
	}

	static bool Active(Behaviour b) => b.enabled && b.gameObject.activeInHierarchy;

	internal static List<T> Live<T>() => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

	internal static void Resume(Routine r)
	{
		if (!r.e.MoveNext())
			return;
		r.at = Time.time + (r.e.Current is WaitForSeconds w ? w.seconds : 0);
		r.frame = frame;
		routines.Add(r);
	}

	// Messages reach private methods too.
	internal static object Call(MonoBehaviour s, string method, params object[] args) =>
		s.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(s, args);

	internal static void Send(GameObject g, string method, params object[] args)
	{
		foreach (MonoBehaviour s in g.components.OfType<MonoBehaviour>().ToList())
			Call(s, method, args);
	}
}
