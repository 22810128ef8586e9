// Stands in for the Unity engine's scene objects: GameObject, its components and their transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>Clones a GameObject, with its tag, components and children, into the scene.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject can be cloned in this stub, where a component argument makes this
			// cast throw; Unity also accepts a component, copies its GameObject and returns the
			// copy's matching component.
			GameObject clone = ((GameObject)original).Clone(null);
			clone.name = original.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		public static void Destroy(Object obj)
		{
			// Anything other than a GameObject is ignored in this stub, unlike Unity, which
			// removes a component passed to Destroy.
			if (obj is GameObject g)
			{
				g.transform.parent = null;
				Engine.Remove(g);
			}
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public readonly List<Component> components = new List<Component>();
		public Transform transform { get; private set; }
		internal bool inScene;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			inScene = true;
			Engine.objects.Add(this);
		}

		/// <summary>
		/// In this stub only the flag changes; in Unity, SetActive also calls OnEnable or OnDisable
		/// on the object's scripts.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

		/// <summary>Calls the named method on each of this object's behaviours that has it.</summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				var m = c is MonoBehaviour ? Engine.Method(c.GetType(), methodName) : null;
				if (m == null)
					continue;
				Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
				received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				throw new MissingMethodException(name, methodName);
		}

		public static GameObject Find(string name) => Engine.objects.Find(g => g.name == name && g.activeInHierarchy);
		public static GameObject FindWithTag(string tag) => Engine.objects.Find(g => g.tag == tag && g.activeInHierarchy);
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

		internal GameObject Clone(Transform parent)
		{
			var g = new GameObject(name) { tag = tag, activeSelf = activeSelf };
			g.transform.parent = parent;
			g.transform.localPosition = transform.localPosition;
			g.transform.localRotation = transform.localRotation;
			g.transform.localScale = transform.localScale;
			foreach (Component c in components)
				if (!(c is Transform))
					g.components.Add(c.CopyTo(g));
			foreach (Transform child in transform.children)
				child.gameObject.Clone(g.transform);
			return g;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

		internal virtual Component CopyTo(GameObject g)
		{
			// The copy is shallow in this stub, so fields that reference other objects in the
			// cloned hierarchy still point at the originals, whereas Unity's Instantiate remaps
			// them onto the clones.
			var c = (Component)MemberwiseClone();
			c.gameObject = g;
			return c;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal override Component CopyTo(GameObject g)
		{
			var c = (MonoBehaviour)base.CopyTo(g);
			c.started = false;
			return c;
		}

		public void Invoke(string methodName, float time) =>
			Engine.waits.Add((this, Engine.time + time, null, methodName));

		/// <summary>Runs the routine to its first yield now, and on from each WaitForSeconds once it is due.</summary>
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
	}

	public class WaitForSeconds
	{
		public readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum Space { World, Self }

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position
		{
			// In this stub the parent's scale is left out of world position, unlike Unity, where a
			// scaled parent also stretches its children's offsets.
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			if ((worldPosition - position).magnitude > 0f)
				rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
		}
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

		public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		public void RotateAroundLocal(Vector3 axis, float radians) => Rotate(axis, radians * 180f / Mathf.PI);

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : rotation * translation;
	}
}
