// A plain stand-in for Unity's camera, physics, sound and animation, not Unity itself: a pinhole camera (60 degrees),
// spheres that move by their velocity without colliding, and sound state without a sound device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
		/// <summary>
		/// The vertical field of view is fixed at 60 degrees here, whatever the camera is set to;
		/// Unity uses the camera's fieldOfView.
		/// </summary>
		float focal => Screen.height / 2f / MathF.Tan(30 * Mathf.Deg2Rad);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.rotation.inverse * (position - transform.position);
			return new Vector3(Screen.width / 2f + p.x / p.z * focal, Screen.height / 2f + p.y / p.z * focal, p.z);
		}

		public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position,
			transform.rotation * new Vector3((position.x - Screen.width / 2f) / focal, (position.y - Screen.height / 2f) / focal, 1));
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Transform transform;
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
	}

	public static class Physics
	{
		/// <summary>
		/// Every collider is treated as a sphere of its radius, and only the hit transform is set;
		/// Unity tests real collider shapes and also fills in the point and distance.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			foreach (Collider c in Engine.Live<Collider>())
			{
				float along = System.Numerics.Vector3.Dot((c.transform.position - ray.origin).N, ray.direction.N);
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || along < 0 || along > maxDistance) continue;
				if ((ray.origin + ray.direction * along - c.transform.position).magnitude > c.radius) continue;
				maxDistance = along;
				hitInfo.transform = c.transform;
			}
			return hitInfo.transform != null;
		}
	}

	public class Collider : Component
	{
		public float radius = 0.5f;
		public bool isTrigger;
	}

	public enum ForceMode { Impulse }

	// A body of mass 1: an impulse adds to its velocity.
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float drag;
		readonly HashSet<Collider> touching = new HashSet<Collider>();

		public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
		public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;

		/// <summary>
		/// Bodies here only drift and slow by drag: there is no gravity, no collisions and no
		/// OnTriggerExit, unlike Unity's physics.
		/// </summary>
		internal static void Step(float deltaTime)
		{
			foreach (Rigidbody body in Engine.Live<Rigidbody>())
			{
				body.transform.position += body.velocity * deltaTime;
				body.velocity *= Math.Max(0, 1 - body.drag * deltaTime);
				Collider c = body.GetComponent<Collider>();
				if (c == null) continue;
				foreach (Collider t in Engine.Live<Collider>())
				{
					if (!t.isTrigger || t.gameObject == body.gameObject) continue;
					if ((t.transform.position - c.transform.position).magnitude >= t.radius + c.radius) body.touching.Remove(t);
					else if (body.touching.Add(t))
					{
						body.gameObject.Send("OnTriggerEnter", t);
						t.gameObject.Send("OnTriggerEnter", c);
					}
				}
			}
		}
	}

	public class AudioClip : Object { }

	public class Sprite : Object { }

	public class AudioSource : Behaviour
	{
		public float pitch = 1, volume = 1;
		public bool mute;
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true once set, while in Unity it turns false when the clip ends.
		/// </summary>
		public void Play() => isPlaying = true;
	}

	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	// The last Play of a frame wins; at the next frame the state's animation event is sent to the GameObject.
	public class Animator : Behaviour
	{
		public AnimatorUpdateMode updateMode;
		public readonly Dictionary<string, string> events = new Dictionary<string, string>(); // set by the host, as the clips would
		string state;

		public void Play(string stateName) => state = stateName;
		public void Play(string stateName, int layer, float normalizedTime) => state = stateName;

		internal void Step()
		{
			if (state != null && events.TryGetValue(state, out string message)) gameObject.Send(message);
			state = null;
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class Slider : Behaviour
	{
		public float minValue, maxValue = 1;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		float current;

		public float value
		{
			get => current;
			set
			{
				value = Mathf.Clamp(value, minValue, maxValue);
				if (value == current) return;
				current = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		public static EventSystem current { get; } = new EventSystem();
		public bool pointerOverGameObject; // set by the host
		public bool IsPointerOverGameObject() => pointerOverGameObject;
	}
}
