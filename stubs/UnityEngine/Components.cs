// Stand-in for the Unity engine's built-in components and assets (UnityEngine): plain physics
// (rigidbodies moved by velocity and gravity and turned by the bodies that hit them, colliders with
// bounds, ray tests), renderers and materials that draw nothing, an orthographic camera,
// clip-timed Animation, and an AudioSource that prints what it plays and at what volume.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true, freezeRotation;
		public float mass = 1;
		public RigidbodyConstraints constraints;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
		public void WakeUp() { }

		internal void Step(float dt)
		{
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
			transform.position += velocity * dt;
			// Only the z part of angularVelocity turns the body; Unity turns it about all three
			// axes. Nothing resolves contacts, so bodies pass through each other.
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) == 0 && !freezeRotation && angularVelocity.z != 0)
				transform.Rotate(0, 0, angularVelocity.z * Mathf.Rad2Deg * dt);
		}
	}

	/// <summary>
	/// Nothing steps this body, so its velocity never moves it, unlike Unity's 2D physics.
	/// </summary>
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
	}

	public class HingeJoint : Component
	{
		public Rigidbody connectedBody;
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one)); } }
		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			float d;
			hit = new RaycastHit();
			// The ray meets the axis-aligned bounds box, so spheres and capsules are hit as boxes
			// and the hit normal stays zero; Unity tests the real shape and gives the surface
			// normal.
			if (!enabled || !bounds.IntersectRay(ray, out d) || d > distance) return false;
			hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one, center;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); } }
	}
	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), transform.lossyScale * radius * 2); } }
	}
	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f, height = 2;
		public Vector3 center;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, new Vector3(radius * 2, height, radius * 2))); } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public class Collision
	{
		public Collision(Collider self, Collider other)
		{
			collider = other;
			Vector3 point = other.bounds.center;
			// The single contact point is the other collider's bounds centre, not a point where
			// the surfaces meet as in Unity.
			contacts = new[] { new ContactPoint { point = point, normal = (self.bounds.center - point).normalized, thisCollider = self, otherCollider = other } };
		}
		public Collider collider { get; private set; }
		public ContactPoint[] contacts { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = -5;

		internal static void Step(float dt)
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step(dt);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out h, distance)) continue;
				if (!found || h.distance < hit.distance) hit = h;
				found = true;
			}
			return found;
		}

		/// <summary>The start program's touch command: two colliders meet, and both objects get the messages Unity would send.</summary>
		public static void Touch(GameObject a, GameObject b, bool enter)
		{
			Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
			if (ca == null || cb == null) { Debug.LogWarning("touch: " + a.name + " and " + b.name + " need colliders"); return; }
			// A disabled collider meets nothing.
			if (!ca.enabled || !cb.enabled) { if (enter) Debug.LogWarning("touch: " + (ca.enabled ? b.name : a.name) + "'s collider is off"); return; }
			if (ca.isTrigger || cb.isTrigger)
			{
				string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
				a.SendMessage(message, cb, SendMessageOptions.DontRequireReceiver);
				b.SendMessage(message, ca, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				string message = enter ? "OnCollisionEnter" : "OnCollisionExit";
				if (enter) { Hit(ca, cb); Hit(cb, ca); }
				a.SendMessage(message, new Collision(ca, cb), SendMessageOptions.DontRequireReceiver);
				b.SendMessage(message, new Collision(cb, ca), SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>A body hit by another turns about its centre by the other's momentum at the contact: a hinged part swings.</summary>
		static void Hit(Collider self, Collider other)
		{
			Rigidbody body = self.attachedRigidbody, by = other.attachedRigidbody;
			if (body == null || by == null || body.isKinematic) return;
			Vector3 arm = other.bounds.center - body.position;
			body.angularVelocity += Vector3.Cross(arm, by.velocity * by.mass) / (body.mass * Mathf.Max(arm.sqrMagnitude, 0.01f));
		}
	}

	public class Texture : Object { public int width, height; }
	public class Sprite : Object { }

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Color color = Color.white;
		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
		}
		public void SetFloat(string property, float value) { floats[property] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		public int sortingOrder;
		/// <summary>
		/// Bounds come from the transform's position and scale, not from a mesh or sprite as in
		/// Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5, depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		/// <summary>
		/// Any camera tagged MainCamera counts, enabled or not; Unity's Camera.main takes only an
		/// enabled one.
		/// </summary>
		public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }

		/// <summary>
		/// Always projects orthographically over the whole screen: the orthographic flag and the
		/// viewport rect are not read, unlike Unity.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unitsPerPixel = orthographicSize * 2 / Screen.height;
			Vector3 local = new Vector3((p.x - Screen.width / 2f) * unitsPerPixel, (p.y - Screen.height / 2f) * unitsPerPixel, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float pixelsPerUnit = Screen.height / (orthographicSize * 2);
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(local.x * pixelsPerUnit + Screen.width / 2f, local.y * pixelsPerUnit + Screen.height / 2f, local.z);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, 0));
			return new Ray(origin, transform.forward);
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationClip : Object
	{
		public float length;
		public float frameRate = 30;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		internal float startedAt = -1;
		internal float firstFrame, lastFrame = -1;
		public AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
		public string name { get; private set; }
		public AnimationClip clip { get; private set; }
		public float speed = 1, weight = 1;
		public bool enabled;
		public WrapMode wrapMode;
		public int layer;
		public float length
		{
			get { return lastFrame >= 0 ? (lastFrame - firstFrame) / clip.frameRate : clip.length; }
		}
		public float time
		{
			get { return enabled && startedAt >= 0 ? (Time.time - startedAt) * speed : 0; }
			set { startedAt = Time.time - (speed == 0 ? 0 : value / speed); }
		}
		internal bool Playing
		{
			get
			{
				if (!enabled) return false;
				WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
				return speed >= 0 ? time < length : time > -length;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true, animatePhysics;
		public WrapMode wrapMode;

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public bool isPlaying { get { return states.Any(s => s.Playing); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Playing; }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }
		public void AddClip(AnimationClip clip, string name)
		{
			RemoveClip(name);
			states.Add(new AnimationState(name, clip));
		}
		public void AddClip(AnimationClip clip, string name, int firstFrame, int lastFrame)
		{
			AddClip(clip, name);
			this[name].firstFrame = firstFrame;
			this[name].lastFrame = lastFrame;
		}
		public void RemoveClip(string name) { states.RemoveAll(s => s.name == name); }
		public void RemoveClip(AnimationClip clip) { states.RemoveAll(s => s.clip == clip); }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = this[name];
			if (state == null)
			{
				if (clip == null || clip.name != name) return false;
				AddClip(clip, name);
				state = this[name];
			}
			// Every other state stops whatever its layer and whatever the mode; in Unity,
			// StopSameLayer leaves other layers playing.
			foreach (AnimationState s in states) if (s != state) s.enabled = false;
			state.enabled = true;
			state.time = state.speed < 0 ? state.length : 0;
			return true;
		}
		/// <summary>
		/// Plays at once rather than after the others finish, and gives back the state itself, not
		/// a queued copy as in Unity.
		/// </summary>
		public AnimationState PlayQueued(string name, QueueMode mode = QueueMode.CompleteOthers) { Play(name); return this[name]; }
		public void Stop() { foreach (AnimationState s in states) s.enabled = false; }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.enabled = false; }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0; }
		public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }

		void Awake()
		{
			if (clip != null && this[clip.name] == null) AddClip(clip, clip.name);
		}
		void Start()
		{
			if (playAutomatically && clip != null) Play(clip.name);
		}
	}

	public class AudioClip : Object { public float length; }


	public class AudioSource : Behaviour
	{
		float startedAt = -1;
		bool unheard;
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get { return startedAt >= 0 && (loop || Time.realtimeSinceStartup - startedAt < (clip == null ? 0 : clip.length)); } }
		public float time { get { return isPlaying ? Time.realtimeSinceStartup - startedAt : 0; } }
		public void Play()
		{
			if (clip == null) return;
			startedAt = Time.realtimeSinceStartup;
			unheard = true;
		}
		public void Stop() { startedAt = -1; }
		void OnEnable() { if (playOnAwake) Play(); }
		// A sound started in a frame is printed with the volume the frame's scripts leave it at, as it is heard.
		void LateUpdate() { Heard(); }
		void OnDisable() { Heard(); }
		void Heard()
		{
			// mute is not read, so a muted source still prints, and pitch does not change how long
			// the clip plays.
			if (unheard) Console.WriteLine("Audio: " + clip.name + " (volume " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")");
			unheard = false;
		}
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public bool isPlaying { get { return playing; } }
		public float duration;
		public bool loop, playOnAwake = true;
		/// <summary>
		/// Nothing is emitted; isPlaying stays true from Play until Stop whatever the duration, and
		/// playOnAwake starts nothing.
		/// </summary>
		public void Play(bool withChildren = true) { playing = true; }
		public void Stop(bool withChildren = true) { playing = false; }
		public void Clear(bool withChildren = true) { }
	}
	public class ParticleEmitter : Component
	{
		public void ClearParticles() { }
	}
}
