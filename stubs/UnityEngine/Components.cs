// Stand-in for the engine (Unity): part of the plain stand-in written for this project from the game's callers.
// Audio, animation, particles, rendering, camera, light, colliders and rigid bodies: state only, timed where the game reads it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
		public AudioClip() { }
		public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
	}

	/// <summary>Plays in unscaled time: isPlaying stays true for the clip's length (or forever when looping).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute;
		bool playing, paused;
		double start, pausedAt;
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
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Host.realtime; } }
		public void UnPause() { if (paused) { paused = false; start += Host.realtime - pausedAt; } }
		public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1f) { }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
		public RuntimeAnimatorController() { }
		public RuntimeAnimatorController(string name) { this.name = name; }
	}
	public class AnimationClip : Object
	{
		public float length = 1f;
		public AnimationClip() { }
		public AnimationClip(string name, float length = 1f) { this.name = name; this.length = length; }
	}

	/// <summary>Keeps its parameters; the scene sets layerCount.</summary>
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public int layerCount = 1;
		public RuntimeAnimatorController runtimeAnimatorController;
		public string state;
		Dictionary<string, object> p = new Dictionary<string, object>();
		Dictionary<int, float> weights = new Dictionary<int, float>();
		public bool GetBool(string name) => p.TryGetValue(name, out object v) && v is bool b && b;
		public void SetBool(string name, bool value) { p[name] = value; }
		public float GetFloat(string name) => p.TryGetValue(name, out object v) && v is float f ? f : 0f;
		public void SetFloat(string name, float value) { p[name] = value; }
		public int GetInteger(string name) => p.TryGetValue(name, out object v) && v is int i ? i : 0;
		public void SetInteger(string name, int value) { p[name] = value; }
		public void SetTrigger(string name) { p[name] = true; }
		public void SetLayerWeight(int layer, float weight) { weights[layer] = weight; }
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { state = stateName; }
	}

	/// <summary>Plays for its duration in scaled time (or until stopped when looping).</summary>
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop, enableEmission = true;
		bool playing, paused;
		double start;
		public bool isPlaying => playing && !paused && (loop || Host.time - start < duration);
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (var ps in Family(withChildren)) { if (!ps.paused) ps.start = Host.time; ps.playing = true; ps.paused = false; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (var ps in Family(withChildren)) if (ps.playing) ps.paused = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (var ps in Family(withChildren)) ps.playing = ps.paused = false; }
		ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
	}

	public class LensFlare : Behaviour
	{
		public float brightness = 1f, fadeSpeed = 3f;
		public Color color = Color.white;
	}

	public class Texture : Object
	{
		public int width, height;
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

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

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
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
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => Vector3.one * (2 * radius);
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	}

	/// <summary>Non-kinematic bodies move by velocity each frame (forces, gravity, drag); no collision response.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true;
		public float mass = 1f, drag = 0f, angularDrag = 0.05f;
		internal Vector3 force, torque;
		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Force) force += f / mass;
			else if (mode == ForceMode.Acceleration) force += f;
			else if (mode == ForceMode.Impulse) velocity += f / mass;
			else velocity += f;
		}
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Force) torque += t / mass;
			else if (mode == ForceMode.Acceleration) torque += t;
			else if (mode == ForceMode.Impulse) angularVelocity += t / mass;
			else angularVelocity += t;
		}
		internal void Step(float dt)
		{
			if (isKinematic) { force = torque = Vector3.zero; return; }
			velocity += (force + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
			angularVelocity += torque * dt;
			force = torque = Vector3.zero;
			velocity *= Mathf.Clamp01(1 - drag * dt);
			angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
			transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}
}
