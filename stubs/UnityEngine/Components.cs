// Stand-in for the engine (Unity): part of the plain stand-in written for this project from the game's callers.
// Audio, animation, particles, rendering, camera, colliders and rigid bodies: state only, timed where the game reads it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
		public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
	}

	/// <summary>Plays in unscaled time: isPlaying stays true for the clip's length (or forever when looping).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		bool playing, paused;
		double start;
		public bool isPlaying
		{
			get
			{
				if (!playing || paused || clip == null || !enabled || !gameObject.activeInHierarchy) return false;
				return loop || pitch == 0 || Host.realtime - start < clip.length / System.Math.Abs(pitch);
			}
		}
		public void Play() { playing = clip != null; paused = false; start = Host.realtime; }
		public void Stop() { playing = paused = false; }
		public void Pause() { paused = true; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1f) { }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class RuntimeAnimatorController : Object
	{
		public RuntimeAnimatorController(string name) { this.name = name; }
	}
	public class AnimationClip : Object { }

	/// <summary>Keeps its bool parameters (the ones the game reads back); the scene sets layerCount.</summary>
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public int layerCount = 1;
		public RuntimeAnimatorController runtimeAnimatorController;
		Dictionary<string, object> p = new Dictionary<string, object>();
		public bool GetBool(string name) => p.TryGetValue(name, out object v) && v is bool b && b;
		public void SetBool(string name, bool value) { p[name] = value; }
		public void SetFloat(string name, float value) { p[name] = value; }
		public void SetInteger(string name, int value) { p[name] = value; }
		public void SetLayerWeight(int layer, float weight) { }
	}

	/// <summary>Nothing is emitted; the game reads the duration.</summary>
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool enableEmission = true;
		public void Play() { }
		public void Pause() { }
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f, fadeSpeed = 3f;
	}

	public class Texture : Object
	{
		public int width, height;
	}
	public class Texture2D : Texture { }

	public class Renderer : Component
	{
		public bool enabled = true;
	}
	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		/// <summary>The first active, enabled Camera tagged "MainCamera", else the first active, enabled one.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Host.Active<Camera>())
				{
					if (!c.enabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}
	}

	/// <summary>A world-axis-aligned box; triggers are found by the loop (Host) from these boxes.</summary>
	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		internal virtual Vector3 LocalCenter => Vector3.zero;
		internal virtual Vector3 LocalSize => Vector3.one;
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 size = Vector3.Scale(LocalSize, s);
				return new Bounds(transform.position + Vector3.Scale(LocalCenter, s), new Vector3(System.Math.Abs(size.x), System.Math.Abs(size.y), System.Math.Abs(size.z)));
			}
		}
		public Rigidbody attachedRigidbody { get { for (Transform t = transform; t != null; t = t.parentT) { var rb = t.gameObject.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; } }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => size;
	}
	public enum ForceMode { Impulse = 1 }

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	}

	/// <summary>Non-kinematic bodies move by velocity each frame (impulses of a body of mass 1, gravity); no collision response.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic;
		public float angularDrag = 0.05f;
		public void AddForce(Vector3 f, ForceMode mode) { velocity += f; }
		public void AddTorque(Vector3 t, ForceMode mode) { angularVelocity += t; }
		internal void Step(float dt)
		{
			if (isKinematic) return;
			velocity += Physics.gravity * dt;
			angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
			transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}
}
