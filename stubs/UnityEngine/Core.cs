// Stand-in of the Unity engine (objects, components, player loop): not the engine itself, only
// the members the game scripts call, doing what the engine does with them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objName;
		internal bool destroyed;

		public virtual string name
		{
			get { return objName; }
			set { objName = value; }
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj != null) Engine.ScheduleDestroy(obj, Time.time + t);
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		// Like the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed;
			bool bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform;

		public GameObject() : this("New Game Object") {}

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public GameObject gameObject { get { return this; } }

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			FillSerializableFields(c);
			components.Add(c);
			if (c is MonoBehaviour) Engine.behaviours.Add(c as MonoBehaviour);
			return c;
		}

		// As the engine's serialiser does, a public field of a [Serializable] class type that is
		// null is given a new instance, whose null strings are empty.
		static void FillSerializableFields(object c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				Type t = f.FieldType;
				if (f.GetValue(c) == null && t.IsClass && !typeof(Object).IsAssignableFrom(t)
					&& t != typeof(string) && !t.IsArray && t.GetConstructor(Type.EmptyTypes) != null
					&& t.GetCustomAttribute<SerializableAttribute>(false) != null)
				{
					object o = Activator.CreateInstance(t);
					foreach (FieldInfo s in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
						if (s.FieldType == typeof(string) && s.GetValue(o) == null) s.SetValue(o, string.Empty);
					f.SetValue(c, o);
				}
			}
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T && !c.destroyed) return (T)c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> l = new List<T>();
			foreach (Component c in components)
				if (c is T && !c.destroyed) l.Add((T)c);
			return l.ToArray();
		}

		internal override void DestroyNow()
		{
			base.DestroyNow();
			foreach (Component c in components) c.DestroyNow();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }
		public AudioSource audio { get { return gameObject.GetComponent<AudioSource>(); } }
		public GUITexture guiTexture { get { return gameObject.GetComponent<GUITexture>(); } }
		public NetworkView networkView { get { return gameObject.GetComponent<NetworkView>(); } }
		public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }

		// A component's name is its object's name, as in the engine.
		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T[] GetComponents<T>() where T : Component
		{
			return gameObject.GetComponents<T>();
		}

		internal override void DestroyNow()
		{
			base.DestroyNow();
			if (this is MonoBehaviour) Engine.behaviours.Remove((MonoBehaviour)this);
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public sealed class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal bool done;
		internal MonoBehaviour owner;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal class Invocation
		{
			public string method;
			public float next;
			public float repeat;
		}
		internal readonly List<Invocation> invokes = new List<Invocation>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = this;
			c.stack.Push(routine);
			Engine.coroutines.Add(c);
			Engine.Advance(c);
			return c;
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Invocation i = new Invocation();
			i.method = methodName;
			i.next = Time.time + time;
			i.repeat = repeatRate;
			invokes.Add(i);
		}

		public void CancelInvoke()
		{
			invokes.Clear();
		}

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> found = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		// private methods of a base class are found too, as the engine does; looked up once a type
		static MethodInfo Find(Type type, string method)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, method);
			MethodInfo m;
			if (found.TryGetValue(key, out m)) return m;
			for (Type t = type; t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			found[key] = m;
			return m;
		}

		internal void Call(string method, params object[] args)
		{
			MethodInfo m = Find(GetType(), method);
			if (m == null) return;
			try
			{
				m.Invoke(this, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Engine.Report(e.InnerException);
			}
		}
	}

	/// <summary>
	/// The engine's side of the player loop, driven by the host: Awake and Start, then each frame
	/// time, Update, due invocations, coroutine steps and OnGUI.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Action> nextFrame = new List<Action>();

		/// <summary>Exceptions thrown by scripts since Reset; each was logged and the game went on, as in the engine.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>True once the game called Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Empties the scene, the clock and the input, for a new start in the same process.</summary>
		public static void Reset()
		{
			behaviours.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			nextFrame.Clear();
			Errors.Clear();
			QuitRequested = false;
			Time.time = 0f;
			Input.Reset();
			GUI.Reset();
			PlayerPrefs.Reset();
			Network.Reset();
			MasterServer.Reset();
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogException(e);
		}

		internal static void ScheduleDestroy(Object o, float at)
		{
			toDestroy.Add(new KeyValuePair<Object, float>(o, at));
		}

		/// <summary>Runs one frame: the clock moves on by deltaTime first.</summary>
		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			StartNew();
			// Update and OnGUI run even on behaviours whose enabled is false, whereas Unity skips
			// disabled ones.
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed) b.Call("Update");
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				foreach (MonoBehaviour.Invocation i in b.invokes.ToArray())
				{
					if (i.next <= Time.time && b.invokes.Contains(i))
					{
						i.next += i.repeat > 0 ? i.repeat : float.MaxValue;
						b.Call(i.method);
					}
				}
			}
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && Ready(c)) Advance(c);
			coroutines.RemoveAll(c => c.done);
			Action[] due = nextFrame.ToArray();
			nextFrame.Clear();
			foreach (Action a in due)
			{
				try { a(); }
				catch (TargetInvocationException e) { Report(e.InnerException); }
			}
			// OnGUI is called once a frame here, while Unity calls it once for each GUI event, at
			// least for a layout and a repaint pass.
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed) b.Call("OnGUI");
			foreach (KeyValuePair<Object, float> d in toDestroy.ToArray())
			{
				if (d.Value <= Time.time)
				{
					toDestroy.Remove(d);
					d.Key.DestroyNow();
				}
			}
			Input.EndFrame();
		}

		static void StartNew()
		{
			List<MonoBehaviour> fresh = behaviours.FindAll(b => !b.started);
			// Awake runs here on the first frame after AddComponent, together with Start, whereas
			// Unity calls Awake during AddComponent itself.
			foreach (MonoBehaviour b in fresh) b.Call("Awake");
			foreach (MonoBehaviour b in fresh)
			{
				b.started = true;
				b.Call("Start");
			}
		}

		static bool Ready(Coroutine c)
		{
			object w = c.waiting;
			if (w == null) return true;
			if (w is float) return Time.time >= (float)w;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		internal static void Advance(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				if (c.owner.destroyed) { c.done = true; return; }
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					// a coroutine that threw ends
					Report(e);
					c.done = true;
					return;
				}
				if (!moved)
				{
					c.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					c.stack.Push((IEnumerator)y);
					continue;
				}
				if (y is WaitForSeconds) c.waiting = Time.time + ((WaitForSeconds)y).seconds;
				else c.waiting = y;
				return;
			}
			c.done = true;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// This equals game time here, so it moves only by the host's fixed steps, while Unity's
		/// counts real seconds.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine(exception);
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute {}
}
