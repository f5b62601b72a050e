// Stand-in for the Unity engine (namespace UnityEngine), which can't be had here: only the members
// that the abilities, their classes and the host call, with plain logic. No rendering, physics,
// animation clips or audio. Engine.cs beside it plays the frames.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Anything in a scene: a name, and copies of objects with their components and children.
	/// </summary>
	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>
		/// Copies the object with its components and children and returns the copy, active.
		/// </summary>
		public static GameObject Instantiate(GameObject original)
		{
			GameObject copy = original.Copy();
			copy.SetActive(true);
			return copy;
		}

		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			GameObject copy = Instantiate(original);
			copy.transform.SetParent(parent, false);
			return copy;
		}

		/// <summary>
		/// The first component of that type on an object that is active in the scene.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Component
		{
			return Engine.Active().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
		}
	}

	/// <summary>
	/// An object of the scene: a transform, a layer and a list of components.
	/// </summary>
	public class GameObject : Object
	{
		public int layer;
		public Transform transform;
		protected bool _active = true;
		internal List<Component> _components = new List<Component>();

		public GameObject()
		{
			name = "GameObject";
			transform = new Transform();
			transform.gameObject = this;
			Engine.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			_active = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			_components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			return _components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// The first component of that type on this object or, depth first, on its children.
		/// </summary>
		public T GetComponentInChildren<T>() where T : class
		{
			T found = GetComponent<T>();
			foreach (Transform child in transform._children)
			{
				found = found ?? child.gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		public T GetComponentInParent<T>() where T : class
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Calls the method of that name on every script of this object, as an animation event does.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach (MonoBehaviour behaviour in _components.OfType<MonoBehaviour>().ToList())
			{
				Engine.Call(behaviour, methodName);
			}
		}

		internal GameObject Copy()
		{
			GameObject copy = new GameObject();
			copy.name = name;
			copy.layer = layer;
			copy._active = _active;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			copy.transform.rotation = transform.rotation;
			foreach (Component component in _components)
			{
				Component clone = component.Clone();
				clone.gameObject = copy;
				copy._components.Add(clone);
			}
			foreach (Transform child in transform._children)
			{
				child.gameObject.Copy().transform.SetParent(copy.transform, false);
			}
			return copy;
		}
	}

	/// <summary>
	/// A part of a GameObject.
	/// </summary>
	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInParent<T>() where T : class
		{
			return gameObject.GetComponentInParent<T>();
		}

		internal Component Clone()
		{
			return (Component)MemberwiseClone();
		}
	}

	/// <summary>
	/// A component that can be switched off.
	/// </summary>
	public class Behaviour : Component
	{
		public bool enabled = true;
		public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	}

	/// <summary>
	/// A script: the frame calls its Start, Update and OnTriggerEnter2D by name.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.StartCoroutine(routine);
		}
	}

	/// <summary>
	/// Where an object is: its position is its parent's position plus its local one.
	/// </summary>
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		public Quaternion rotation;
		public Transform parent { get; private set; }
		internal List<Transform> _children = new List<Transform>();

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		/// rotations are not modelled, so right is always along x
		public Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 world = position;
			parent?._children.Remove(this);
			parent = newParent;
			parent?._children.Add(this);
			if (worldPositionStays)
			{
				position = world;
			}
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}

	/// <summary>
	/// A rotation, only stored and copied.
	/// </summary>
	public struct Quaternion
	{
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	/// <summary>
	/// A box at the transform's position plus offset, of size.
	/// </summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 offset;
		public Vector2 size = new Vector2(1f, 1f);
	}

	/// <summary>
	/// A set of layers, one bit a layer.
	/// </summary>
	public struct LayerMask
	{
		public int value;
	}

	public class AudioClip : Object
	{
	}

	/// <summary>
	/// Holds the animation parameters; no clips are played.
	/// </summary>
	public class Animator : Behaviour
	{
		protected Dictionary<string, bool> _bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			_bools[name] = value;
		}

		public bool GetBool(string name)
		{
			return _bools.TryGetValue(name, out bool value) && value;
		}
	}

	public enum AnimatorControllerParameterType { Bool }

	/// <summary>
	/// Yielded by a coroutine to wait that many seconds of frames.
	/// </summary>
	public class WaitForSeconds
	{
		internal float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public static class Time
	{
		/// the length of the current frame, set by Engine.Step
		public static float deltaTime;
	}

	public static class Random
	{
		static System.Random _random = new System.Random();

		/// <summary>
		/// A number from min up to, not including, max.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (float)_random.NextDouble() * (max - min);
		}
	}

	public class HeaderAttribute : System.Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	public class AddComponentMenu : System.Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
