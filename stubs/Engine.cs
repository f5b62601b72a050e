// Stand-in for the Unity player's frame loop, which can't be had here: Engine.Step plays one frame
// (Start and Update by name, trigger contacts between boxes, coroutines). No physics engine.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The host's frame. Every object created takes part while it is active in the hierarchy, so
	/// objects kept inactive (prefabs) take none.
	/// </summary>
	public static class Engine
	{
		const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// A started coroutine and the seconds it still waits.
		/// </summary>
		class Routine
		{
			public IEnumerator Body;
			public float Wait;
		}

		static List<GameObject> _objects = new List<GameObject>();
		static List<Routine> _routines = new List<Routine>();
		static HashSet<MonoBehaviour> _started = new HashSet<MonoBehaviour>();
		static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

		/// <summary>
		/// Plays one frame of deltaTime seconds: Start once on each new script, then Update on all,
		/// then OnTriggerEnter2D for the contacts that begin, then the coroutines whose wait is over.
		/// A coroutine started during the frame begins to wait in the next one.
		/// </summary>
		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			List<Routine> waiting = _routines.ToList();
			List<MonoBehaviour> behaviours = Active().SelectMany(o => o._components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (_started.Add(behaviour))
				{
					Call(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				Call(behaviour, "Update");
			}
			Touch();
			foreach (Routine routine in waiting)
			{
				routine.Wait -= deltaTime;
				if (routine.Wait <= 0f)
				{
					Resume(routine);
				}
			}
		}

		/// <summary>
		/// Empties the scene, as loading another one does.
		/// </summary>
		public static void Clear()
		{
			_objects.Clear();
			_routines.Clear();
			_started.Clear();
			_contacts.Clear();
		}

		internal static void Register(GameObject gameObject)
		{
			_objects.Add(gameObject);
		}

		internal static List<GameObject> Active()
		{
			return _objects.Where(o => o.activeInHierarchy).ToList();
		}

		/// <summary>
		/// Runs the coroutine to its first yield, then keeps it until its wait is over.
		/// </summary>
		internal static void StartCoroutine(IEnumerator body)
		{
			Routine routine = new Routine { Body = body };
			_routines.Add(routine);
			Resume(routine);
		}

		static void Resume(Routine routine)
		{
			if (!routine.Body.MoveNext())
			{
				_routines.Remove(routine);
				return;
			}
			WaitForSeconds wait = routine.Body.Current as WaitForSeconds;
			routine.Wait = wait == null ? 0f : wait._seconds;
		}

		/// <summary>
		/// Calls the script's method of that name, if it has one, as the engine does.
		/// </summary>
		internal static void Call(MonoBehaviour behaviour, string method, params object[] args)
		{
			MethodInfo info = behaviour.GetType().GetMethod(method, Methods, null, args.Select(a => a.GetType()).ToArray(), null);
			info?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		/// <summary>
		/// Sends OnTriggerEnter2D when an enabled trigger box starts to overlap an enabled box of
		/// another root object, to the scripts of each box's object and its parents.
		/// </summary>
		static void Touch()
		{
			List<BoxCollider2D> boxes = Active().SelectMany(o => o._components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToList();
			HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < boxes.Count; i++)
			{
				for (int j = i + 1; j < boxes.Count; j++)
				{
					BoxCollider2D a = boxes[i];
					BoxCollider2D b = boxes[j];
					if ((a.isTrigger || b.isTrigger) && Root(a) != Root(b) && Overlap(a, b) && contacts.Add((a, b)) && !_contacts.Contains((a, b)))
					{
						Send(a, b);
						Send(b, a);
					}
				}
			}
			_contacts = contacts;
		}

		static void Send(Collider2D receiver, Collider2D other)
		{
			for (Transform t = receiver.transform; t != null; t = t.parent)
			{
				foreach (MonoBehaviour behaviour in t.gameObject._components.OfType<MonoBehaviour>().ToList())
				{
					Call(behaviour, "OnTriggerEnter2D", other);
				}
			}
		}

		static Transform Root(Component component)
		{
			Transform t = component.transform;
			while (t.parent != null)
			{
				t = t.parent;
			}
			return t;
		}

		static bool Overlap(BoxCollider2D a, BoxCollider2D b)
		{
			Vector3 p = a.transform.position;
			Vector3 q = b.transform.position;
			return System.Math.Abs(p.x + a.offset.x - q.x - b.offset.x) * 2 < a.size.x + b.size.x
				&& System.Math.Abs(p.y + a.offset.y - q.y - b.offset.y) * 2 < a.size.y + b.size.y;
		}
	}
}
