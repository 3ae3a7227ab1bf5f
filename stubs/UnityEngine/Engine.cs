// Stand-in for the Unity engine: the object registry, life cycle, messages, coroutines and destruction (not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<Behaviour> _behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string method, float time, int frame)> _invokes = new List<(MonoBehaviour, string, float, int)>();
		internal static readonly List<(Object obj, float time)> _destroys = new List<(Object, float)>();
		internal static int _defer;   // > 0 while a scene or a copy is being built: the life cycle waits
		static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static void Clear()
		{
			_objects.Clear();
			_behaviours.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_destroys.Clear();
			_defer = 0;
		}

		internal static void Register(GameObject go) { _objects.Add(go); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in _objects.ToArray())
				if (!go._destroyed && !go._transform.root._gameObject._asset) yield return go;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go._components.ToArray())
					if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// GameObject.Find: a name, or a path whose parts are the object's nearest ancestors ("/a/b" starts at a root)
		internal static bool MatchesPath(Transform t, string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.name != parts[i]) return false;
				t = t._parent;
			}
			return !rooted || t == null;
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			if (_methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition) { found = m; break; }
				if (found != null) break;
			}
			_methods[key] = found;
			return found;
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		// a life-cycle message: no-argument method of that name, if declared
		internal static void Message(Behaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 0);
			if (m == null) return;
			object result = Call(b, m, null);
			if (result is IEnumerator routine && b is MonoBehaviour mb && mb.gameObject.Live) StartCoroutine(mb, routine);
		}

		internal static void Message(Behaviour b, string name, object arg)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 1);
			if (m != null) Call(b, m, new[] { arg });
		}

		// SendMessage to one component: a method taking the value, or taking nothing
		internal static bool SendTo(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 1);
			if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
			{
				Call(c, m, new[] { value });
				return true;
			}
			m = FindMethod(c.GetType(), name, 0);
			if (m == null) return false;
			Call(c, m, null);
			return true;
		}

		// ---- life cycle ----

		internal static void AddBehaviour(Behaviour b)
		{
			_behaviours.Add(b);
			Sync(b);
		}

		// brings a behaviour's Awake / OnEnable / OnDisable up to its object's state
		internal static void Sync(Behaviour b)
		{
			if (_defer > 0 || b._destroyed) return;
			bool live = b._gameObject.Live;
			if (live && !b._awoken)
			{
				b._awoken = true;
				Message(b, "Awake");
			}
			bool want = b._gameObject.Live && b._enabled && !b._destroyed;
			if (want && !b._onEnabled)
			{
				b._onEnabled = true;
				Message(b, "OnEnable");
			}
			else if (!want && b._onEnabled)
			{
				b._onEnabled = false;
				Message(b, "OnDisable");
			}
			if (!b._gameObject.Live && b is MonoBehaviour mb) StopCoroutines(mb);
		}

		internal static void SyncHierarchy(GameObject go)
		{
			if (_defer > 0) return;
			foreach (Component c in go._components.ToArray())
				if (c is Behaviour b) Sync(b);
			foreach (Transform child in go._transform._children.ToArray())
				SyncHierarchy(child._gameObject);
		}

		internal static void SyncAll()
		{
			foreach (Behaviour b in _behaviours.ToArray()) Sync(b);
		}

		// calls a message on every running behaviour (one created before the call)
		internal static void Broadcast(string name, Func<Behaviour, bool> when = null)
		{
			foreach (Behaviour b in _behaviours.ToArray())
				if (b._onEnabled && !b._destroyed && (when == null || when(b))) Message(b, name);
		}

		internal static void BroadcastArg(string name, object arg)
		{
			foreach (Behaviour b in _behaviours.ToArray())
				if (b._onEnabled && !b._destroyed) Message(b, name, arg);
		}

		internal static void StartPending()
		{
			foreach (Behaviour b in _behaviours.ToArray())
				if (b._onEnabled && !b._started && !b._destroyed)
				{
					b._started = true;
					Message(b, "Start");
				}
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine(owner, routine);
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (co._stack.Count > 0)
			{
				IEnumerator top = co._stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co._done = true; return; }
				if (co._done) return;
				if (!moved) { co._stack.Pop(); continue; }
				object y = top.Current;
				co._frame = Time.frameCount + 1;
				if (y is IEnumerator nested) { co._stack.Push(nested); continue; }
				if (y is Coroutine child)
				{
					if (child._done) continue;
					co._wait = Coroutine.Wait.Child;
					co._child = child;
				}
				else if (y is WaitForSeconds w) { co._wait = Coroutine.Wait.Seconds; co._until = Time.time + w._seconds; }
				else if (y is WaitForEndOfFrame) co._wait = Coroutine.Wait.EndOfFrame;
				else if (y is WaitForFixedUpdate) co._wait = Coroutine.Wait.FixedUpdate;
				else co._wait = Coroutine.Wait.Frame;
				// Any other yielded value, null included, resumes after the next frame's Update
				// here; Unity instead waits for an AsyncOperation or WWW to finish.
				return;
			}
			co._done = true;
		}

		// resumes the coroutines waiting for this point of the frame
		internal static void ResumeCoroutines(Coroutine.Wait point)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._done) continue;
				if (co._owner._destroyed) { co._done = true; continue; }
				bool ready;
				switch (co._wait)
				{
					case Coroutine.Wait.Frame: ready = point == Coroutine.Wait.Frame && Time.frameCount >= co._frame; break;
					case Coroutine.Wait.Seconds: ready = point == Coroutine.Wait.Frame && Time.frameCount >= co._frame && Time.time >= co._until; break;
					case Coroutine.Wait.Child: ready = point == Coroutine.Wait.Frame && co._child._done; break;
					default: ready = co._wait == point; break;
				}
				if (ready) Step(co);
			}
			_coroutines.RemoveAll(c => c._done);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in _coroutines)
				if (co._owner == (object)owner) co._done = true;
			_invokes.RemoveAll(i => i.owner == (object)owner && owner._destroyed);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time)
		{
			_invokes.Add((owner, method, Time.time + time, Time.frameCount + 1));
		}

		internal static void RunInvokes()
		{
			foreach (var inv in _invokes.ToArray())
			{
				if (inv.owner._destroyed) { _invokes.Remove(inv); continue; }
				if (Time.time < inv.time || Time.frameCount < inv.frame) continue;
				_invokes.Remove(inv);
				MethodInfo m = FindMethod(inv.owner.GetType(), inv.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
				else Call(inv.owner, m, null);
			}
		}

		// ---- destruction ----

		internal static void Destroy(Object obj, float t)
		{
			if (obj is null) return;
			_destroys.Add((obj, Time.time + t));
		}

		internal static void RunDestroys()
		{
			foreach (var d in _destroys.ToArray())
			{
				if (Time.time < d.time) continue;
				_destroys.Remove(d);
				DestroyNow(d.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj._destroyed) return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (obj is GameObject go)
			{
				List<GameObject> all = new List<GameObject>();
				Collect(go, all);
				foreach (GameObject g in all)
					foreach (Component c in g._components.ToArray())
						if (c is Behaviour b) Ending(b);
				if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
				foreach (GameObject g in all)
				{
					foreach (Component c in g._components) Gone(c);
					g._destroyed = true;
					_objects.Remove(g);
				}
			}
			else if (obj is Component comp)
			{
				if (comp is Behaviour b) Ending(b);
				comp._gameObject._components.Remove(comp);
				Gone(comp);
			}
			else obj._destroyed = true;
		}

		static void Ending(Behaviour b)
		{
			if (b._destroyed) return;
			if (b._onEnabled) { b._onEnabled = false; Message(b, "OnDisable"); }
			if (b._awoken) Message(b, "OnDestroy");
		}

		static void Gone(Component c)
		{
			c._destroyed = true;
			if (c is Behaviour b) _behaviours.Remove(b);
			if (c is MonoBehaviour mb) StopCoroutines(mb);
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go._transform._children) Collect(child._gameObject, list);
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?._gameObject;
			if (go == null) return;
			if (go._transform._parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go._kept = true;
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original is null || original._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?._gameObject;
			if (source == null)
			{
				Object copy = original.MemberwiseCopy();
				copy._destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			_defer++;
			GameObject clone;
			try
			{
				clone = CopyHierarchy(source, map);
				foreach (var pair in map)
					if (pair.Key is Component c && !(c is Transform)) Copier.CopyFields(c, (Component)pair.Value, map);
				clone.name = source.name + "(Clone)";
				if (placed)
				{
					clone._transform.position = position;
					clone._transform.rotation = rotation;
				}
			}
			finally { _defer--; }
			SyncHierarchy(clone);
			return map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.tag = source.tag;
			go.layer = source.layer;
			go.hideFlags = source.hideFlags;
			if (!source.activeSelf) go.SetActive(false);
			map[source] = go;
			map[source._transform] = go._transform;
			go._transform.localPosition = source._transform.localPosition;
			go._transform.localRotation = source._transform.localRotation;
			go._transform.localScale = source._transform.localScale;
			foreach (Component c in source._components)
			{
				if (c is Transform || c._destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = go;
				copy.hideFlags = c.hideFlags;
				if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
				go._components.Add(copy);
				if (copy is Behaviour cb) _behaviours.Add(cb);
				map[c] = copy;
			}
			foreach (Transform child in source._transform._children)
			{
				GameObject childCopy = CopyHierarchy(child._gameObject, map);
				childCopy._transform._parent = go._transform;
				go._transform._children.Add(childCopy._transform);
			}
			return go;
		}
	}
}
