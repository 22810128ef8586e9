// Stands in for the Unity engine's built-in components: sound, animation, rendering, cameras and physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour { }

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
	}

	public class Material
	{
		public Color color = new Color(1, 1, 1);
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class Texture : Object { }

	public static class Resources
	{
		/// <summary>The image at Resources/path.png in the build output, or null when there is none.</summary>
		public static Object Load(string path) =>
			File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new Texture { name = path } : null;
	}

	public static class GUI
	{
		/// <summary>What OnGUI drew this frame.</summary>
		public static readonly List<(Rect rect, Texture texture)> draws = new List<(Rect, Texture)>();
		public static void DrawTexture(Rect position, Texture image) => draws.Add((position, image));
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		/// <summary>The active, enabled camera tagged MainCamera.</summary>
		public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
			.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

		/// <summary>The ray from the camera through a screen point, in pixels from the bottom left.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			float x = (2f * position.x / Screen.width - 1f) * tan * Screen.width / Screen.height;
			float y = (2f * position.y / Screen.height - 1f) * tan;
			return new Ray(transform.position, transform.forward + transform.right * x + transform.up * y);
		}
	}

	/// <summary>An axis-aligned box of the given size around its object.</summary>
	public class Collider : Behaviour
	{
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class CapsuleCollider : Collider { }

	public class WheelCollider : Collider
	{
		public float brakeTorque;
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public class Rigidbody : Component
	{
		/// <summary>The sum of the forces added so far.</summary>
		public Vector3 force;
		public void AddForceAtPosition(Vector3 force, Vector3 position) => this.force += force;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) =>
			Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

		/// <summary>The nearest enabled collider of an active object along the ray; a ray starting inside a box passes through it.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
		{
			hitInfo = default;
			Vector3 d = direction.normalized;
			float best = maxDistance;
			foreach (GameObject g in Engine.objects)
			{
				if (!g.activeInHierarchy)
					continue;
				foreach (Collider c in g.components.OfType<Collider>())
				{
					if (!c.enabled)
						continue;
					Vector3 min = g.transform.position - c.size * 0.5f, max = g.transform.position + c.size * 0.5f;
					float near = 0f, far = best;
					int axis = -1;
					for (int i = 0; i < 3; i++)
					{
						if (Math.Abs(d[i]) < 1e-9f)
						{
							if (origin[i] < min[i] || origin[i] > max[i])
								far = -1f;
							continue;
						}
						float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
						if (Math.Min(t1, t2) > near)
						{
							near = Math.Min(t1, t2);
							axis = i;
						}
						far = Math.Min(far, Math.Max(t1, t2));
					}
					if (axis < 0 || near > far)
						continue;
					best = near;
					float[] n = new float[3];
					n[axis] = d[axis] > 0 ? -1f : 1f;
					hitInfo = new RaycastHit { point = origin + d * near, normal = new Vector3(n[0], n[1], n[2]), collider = c };
				}
			}
			return hitInfo.collider != null;
		}
	}
}
