// Stand-in for the Unity engine, which is not part of this project: the plain parts of it that the
// scripts and the example call, a frame loop (Engine.Frame, Engine.End) and the plainest rigid-body
// physics (mass 1, gravity, spin drag, no collisions). It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x; this.y = y; this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals (object o) { return o is Vector3 v && this == v; }
		public override int GetHashCode () { return 0; }
		public override string ToString () { return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }

		// Degrees between the two directions; a zero vector stays zero, so it is 90 from any other.
		public static float Angle (Vector3 a, Vector3 b) {
			Vector3 u = Unit(a), v = Unit(b);
			return (float)(Math.Acos(Math.Clamp(u.x * v.x + u.y * v.y + u.z * v.z, -1f, 1f)) * 180 / Math.PI);
		}

		internal static Vector3 Unit (Vector3 v) {
			float m = v.magnitude;
			return m > 0 ? v * (1 / m) : v;
		}

		internal static Vector3 Cross (Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x; this.y = y; this.z = z; this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		internal static Quaternion AngleAxis (float degrees, Vector3 axis) {
			Vector3 a = Vector3.Unit(axis) * (float)Math.Sin(degrees * Math.PI / 360);
			return new Quaternion(a.x, a.y, a.z, (float)Math.Cos(degrees * Math.PI / 360));
		}

		// As the engine turns: z first, then x, then y.
		public static Quaternion Euler (float x, float y, float z) {
			return AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z), t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		// Read back from the rotation matrix in 0..360, x within -90..90 as the engine reports it.
		public Vector3 eulerAngles {
			get {
				return new Vector3(Degrees(Math.Asin(Math.Clamp(2 * (w * x - y * z), -1f, 1f))),
					Degrees(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))), Degrees(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
			}
		}

		static float Degrees (double radians) {
			return (float)((radians * 180 / Math.PI + 360) % 360);
		}
	}

	public class Component {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T> () {
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T> () {
			return Tree(transform).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
		}

		static IEnumerable<Transform> Tree (Transform t) {
			return new[] { t }.Concat(t.children.SelectMany(Tree));
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public void StartCoroutine (IEnumerator routine) {
			Engine.Run(routine);
		}
	}

	public class GameObject {
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		public string name;
		public bool activeSelf = true;
		public Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}

		public static GameObject Find (string name) {
			return all.FirstOrDefault(o => o.activeSelf && o.name == name);
		}

		public void SetActive (bool value) {
			activeSelf = value;
		}

		public T AddComponent<T> () where T : Component, new() {
			T component = new T { gameObject = this };
			components.Add(component);
			Engine.Call(component, "Awake");
			return component;
		}

		public T GetComponent<T> () {
			return components.OfType<T>().FirstOrDefault();
		}

		public void SendMessage (string method, object value) {
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) {
				// In this stub a message that no component handles is dropped silently. Unity's
				// SendMessage logs an error by default when there is no receiver.
				Engine.Call(b, method, value);
			}
		}
	}

	public class Transform : Component {
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 ownPosition;
		Transform ownParent;
		/// <summary>
		/// This is a plain field, so setting it in this stub turns no children. In Unity a parent's
		/// rotation turns its children too.
		/// </summary>
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position {
			get { return ownPosition; }
			set {
				foreach (Transform child in children) {
					child.position += value - ownPosition;
				}
				ownPosition = value;
			}
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent {
			get { return ownParent; }
			set {
				ownParent?.children.Remove(this);
				ownParent = value;
				value?.children.Add(this);
			}
		}
	}

	public class Rigidbody : Component {
		public bool isKinematic;
		public float angularDrag = 0.05f;
		public Vector3 velocity, angularVelocity;

		// Mass and inertia 1: a force or torque, turned by the body's rotation, acts for one 0.02 s step.
		public void AddRelativeForce (Vector3 force) {
			if (!isKinematic) velocity += transform.rotation * force * 0.02f;
		}

		public void AddRelativeTorque (Vector3 torque) {
			if (!isKinematic) angularVelocity += transform.rotation * torque * 0.02f;
		}

		internal void Step (float seconds) {
			if (isKinematic) {
				velocity = angularVelocity = Vector3.zero;
				return;
			}
			velocity.y -= 9.81f * seconds;
			angularVelocity = angularVelocity * Mathf.Clamp01(1 - angularDrag * seconds);
			transform.position += velocity * seconds;
			float degrees = angularVelocity.magnitude * seconds * 180 / (float)Math.PI;
			if (degrees > 0) transform.rotation = Quaternion.AngleAxis(degrees, angularVelocity) * transform.rotation;
		}
	}

	public class Collider : Behaviour {
	}

	public class Collision {
		public Vector3 impactForceSum;
	}

	public class Animator : Behaviour {
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool (string name, bool value) {
			bools[name] = value;
		}

		public bool GetBool (string name) {
			return bools.TryGetValue(name, out bool value) && value;
		}
	}

	public class Animation : Behaviour {
	}

	public class ParticleSystem : Component {
	}

	public class AudioSource : Behaviour {
		public float volume = 1;
		public bool isPlaying;

		/// <summary>
		/// In this stub isPlaying stays true once set and no sound plays. In Unity it goes back to
		/// false when the clip ends.
		/// </summary>
		public void Play () {
			isPlaying = true;
		}
	}

	// What the example sets; anyKeyDown and mouseUp last one frame.
	public static class Input {
		public static int touchCount;
		public static bool touchSupported, anyKeyDown, mouseHeld, mouseUp;

		public static bool GetMouseButton (int button) {
			return button == 0 && mouseHeld;
		}

		public static bool GetMouseButtonUp (int button) {
			return button == 0 && mouseUp;
		}
	}

	public static class Time {
		public static float deltaTime, timeScale = 1;
	}

	public static class Mathf {
		public static float Abs (float f) {
			return Math.Abs(f);
		}

		public static float Clamp01 (float f) {
			return Math.Clamp(f, 0, 1);
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine(message);
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	// The engine's loop: Frame runs one frame, End ends the scene so that the next one starts clean.
	public static class Engine {
		class Routine {
			public IEnumerator steps;
			public float wait;
		}

		static readonly List<Routine> routines = new List<Routine>();

		public static void Frame (float seconds) {
			Time.deltaTime = seconds * Time.timeScale;
			// In this stub every MonoBehaviour gets Start, FixedUpdate, Update and LateUpdate
			// whatever its enabled flag or its object's activeSelf, and FixedUpdate runs once a
			// frame even at time scale 0. Unity skips disabled behaviours and inactive objects. It
			// also runs FixedUpdate on a fixed clock and not at all while the time scale is 0.
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started)) {
				b.started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in Behaviours()) Call(b, "FixedUpdate");
			foreach (Rigidbody body in GameObject.all.SelectMany(o => o.components).OfType<Rigidbody>()) body.Step(Time.deltaTime);
			foreach (MonoBehaviour b in Behaviours()) Call(b, "Update");
			foreach (MonoBehaviour b in Behaviours()) Call(b, "LateUpdate");
			// This stub resumes coroutines after LateUpdate. Unity resumes a WaitForSeconds after
			// Update and before LateUpdate.
			foreach (Routine r in routines.ToArray()) {
				r.wait -= Time.deltaTime;
				if (r.wait <= 0) Advance(r);
			}
			Input.anyKeyDown = Input.mouseUp = false;
		}

		public static void End () {
			foreach (MonoBehaviour b in Behaviours()) Call(b, "OnDestroy");
			GameObject.all.Clear();
			routines.Clear();
			Time.timeScale = 1;
			Input.touchCount = 0;
			Input.mouseHeld = false;
		}

		static MonoBehaviour[] Behaviours () {
			return GameObject.all.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
		}

		internal static void Run (IEnumerator steps) {
			Routine r = new Routine { steps = steps };
			routines.Add(r);
			Advance(r);
		}

		// A coroutine runs to its next yield; a WaitForSeconds counts down in scaled time.
		static void Advance (Routine r) {
			if (r.steps.MoveNext()) {
				// In this stub any other yielded value, including a nested IEnumerator, just waits
				// one frame. Unity runs a nested IEnumerator to its end first.
				r.wait = r.steps.Current is WaitForSeconds w ? w.seconds : 0;
			} else {
				routines.Remove(r);
			}
		}

		internal static void Call (object target, string method, params object[] args) {
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
		}
	}
}
