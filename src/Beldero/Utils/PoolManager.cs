/*
 * Keeps per-name tuning hints, applies them to pools that register themselves, and shrinks
 * oversized pools each frame. Pool<T> holds taken objects in an active list and returned ones in
 * an inactive list, and calls a Gate to create, show, hide and destroy them; all list access locks
 * on the active list. The manager's pool sets are static and shared by every instance. A pool's
 * constructor ends by registering it, so hints override the constructor arguments.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Beldero.Utils {

	public class PoolManager : MonoBehaviourSingleton<PoolManager> {

		/// <summary>
		/// Each entry is "name:key=value,..." or a nameless "key=value,..." that edits the default
		/// hint; entries parse in order, so a nameless one affects only named entries after it.
		/// </summary>
		public string[] Hints;
		/// <summary>
		/// Each value has an IsSet flag so that applying a hint touches only keys that parsed.
		/// </summary>
		public struct Hint {
			public int Capacity;
			public bool CapacityIsSet;
			public float Decay;
			public bool DecayIsSet;
			public bool Clear;
			public bool ClearIsSet;

			static Dictionary<string, int> dn;
			/// <summary>
			/// Keys are trimmed and case-insensitive, and unknown ones are ignored; a failed parse
			/// clears the flag, e.g. "capacity=4, decay=x" sets Capacity to 4 and leaves Decay
			/// unset.
			/// </summary>
			public void Parse(string s) {
				if (String.IsNullOrEmpty(s)) {
					return;
				}
				var l = s.Split(',');
				for (var i = 0; i < l.Length; ++i) {
					var p = l[i].Split('=');
					var k = p[0].Trim().ToLower();
					var v = p.Length > 1 ? p[1].Trim() : null;
					switch (k) {
					case "capacity":
						CapacityIsSet = int.TryParse(v, out Capacity);
						break;
					case "decay":
						DecayIsSet = float.TryParse(v, out Decay);
						break;
					case "clear":
						ClearIsSet = bool.TryParse(v, out Clear);
						break;
					default:
						break;
					}
				}
			}
			public override string ToString() {
				var cap_s = CapacityIsSet ? "Capacity=" + Capacity : string.Empty;
				var dec_s = DecayIsSet ? "Decay=" + Decay : string.Empty;
				var clr_s = ClearIsSet ? "Clear=" + Clear : string.Empty;
				var t = cap_s;
				if (dec_s.Length > 0) {
					if (t.Length > 0) { t += ", "; }
					t += dec_s;
				}
				if (clr_s.Length > 0) {
					if (t.Length > 0) { t += ", "; }
					t += clr_s;
				}
				return "Hints{" + t + "}";
			}
		}
		Hint global_hint;
		/// <summary>
		/// The base for every named hint, and the result for names without one.
		/// </summary>
		Hint default_hint;
		Dictionary<string, Hint> hints_map;

		static HashSet<Pool> Pools;
		static HashSet<Pool> DecayingPools;

		/// <summary>
		/// E.g. "bullets:capacity=8" copies default_hint (a struct, so the copy is independent),
		/// overrides Capacity and stores it under "bullets". A missing or empty name edits
		/// default_hint itself, and text after a second ':' is ignored.
		/// </summary>
		Hint ParseHint(string s, out string name) {
			name = null;
			s = s.Trim();
			if (string.IsNullOrEmpty(s))
				return default(Hint);
			var a = s.Split(':');
			if (a.Length == 1) {
				default_hint.Parse(a[0].Trim());
				return default_hint;
			}
			name = a[0].Trim();
			if (string.IsNullOrEmpty(name)) {
				default_hint.Parse(a[1]);
				return default_hint;
			}
			var h = default_hint;
			h.Parse(a[1]);
			hints_map[name] = h;
			return h;
		}

		void ParseHints() {
			for (var i = 0; i < Hints.Length; ++i) {
				string name;
				ParseHint(Hints[i], out name);
			}
		}

		void InitHintsMap() {
			if (Hints != null) {
				hints_map = new Dictionary<string, Hint>(Hints.Length);
				ParseHints();
			} else {
				hints_map = new Dictionary<string, Hint>();
			}
		}

		/*
		 * s = "NAME:capacity=1,decay=2,clear=true"
		 */
		public void AddHint(string s) {
			// Pools already registered under that name get the hint at once; pools created later
			// get it through Register.
			if (hints_map == null) { InitHintsMap(); }
			string name;
			var h = ParseHint(s, out name);
			if (Pools == null) { return; }
			foreach (var pool in Pools) {
				if (pool.name == name) {
					ApplyHint(pool, h);
				}
			}
		}

		public Hint GetHint(string name) {
			if (hints_map == null) { InitHintsMap(); }
			Hint h;
			if (!String.IsNullOrEmpty(name) && hints_map.TryGetValue(name, out h)) {
				return h;
			}
			return default_hint;
		}

		public void ApplyHint(Pool pool) {
			ApplyHint(pool, GetHint(pool.name));
		}

		/// <summary>
		/// Decay goes first because the capacity setter reads decay to decide whether shrinking
		/// destroys objects at once.
		/// </summary>
		public void ApplyHint(Pool pool, Hint hint) {
			if (hint.DecayIsSet) {
				pool.decay = hint.Decay;
			}
			if (hint.CapacityIsSet) {
				pool.capacity = hint.Capacity;
			}
			if (hint.ClearIsSet) {
				pool.autoClear = hint.Clear;
			}
		}

		public IEnumerable<Pool> FindPools(string name) {
			foreach (var pool in Pools) {
				if (pool.name == name) {
					yield return pool;
				}
			}
		}

		public static void Register(Pool pool) {
			if (Pools == null) {
				Pools = new HashSet<Pool>();
			}
			Instance.ApplyHint(pool);
			Pools.Add(pool);
		}

		/// <summary>
		/// Only a positive, finite decay keeps the pool in the per-frame set, and each registration
		/// restarts its fraction at 1.
		/// </summary>
		public static void RegisterDecay(Pool pool) {
			if (DecayingPools == null) {
				DecayingPools = new HashSet<Pool>();
			}
			if (pool.decay > float.Epsilon && !Single.IsInfinity(pool.decay)) {
				pool.decayingMaximum = 1f;
				DecayingPools.Add(pool);
			} else {
				DecayingPools.Remove(pool);
			}
		}

		void Awake() {
			if (Pools == null) { return; }
			foreach (var pool in Pools) {
				ApplyHint(pool);
			}
		}

		void Update() {
			if (DecayingPools == null) { return; }
			if (DecayingPools.Count == 0) { return; }
			var dt = Time.deltaTime;
			foreach (var pool in DecayingPools) {
				var count = pool.count;
				var capacity = pool.capacity;
				if (count <= capacity) { continue; }
				var extra = count - capacity;
				var busy = pool.countActive - capacity;
				// The share of the surplus in use; e.g. count 10, capacity 4 and 7 active give
				// extra 6, busy 3 and 0.5.
				var opt_decayMaximum = ((float)busy / (float)extra);
				var old_decayingMaximum = pool.decayingMaximum;
				// While the fraction is above demand it halves every decay seconds. Once it
				// reaches decayThreshold, the unused share is destroyed from the inactive list and
				// tracking restarts; e.g. extra 6 at 0.75 clears ceil(6 × 0.25) = 2.
				if (old_decayingMaximum > opt_decayMaximum) {
					if (old_decayingMaximum <= pool.decayThreshold) {
						pool.Clear(Mathf.CeilToInt(extra * (1f - old_decayingMaximum)), 0);
						pool.decayingMaximum = 1f;
					} else {
						pool.decayingMaximum = old_decayingMaximum * Mathf.Pow(2f, -dt / pool.decay);
					}
				} else {
					// Demand at or above the fraction raises it, which postpones trimming.
					pool.decayingMaximum = opt_decayMaximum;
				}
			}
		}

		void OnDestroy() {
			if (Pools == null) {
				return;
			}
			// Removal waits until after the loop, since changing a HashSet during foreach throws.
			List<Pool> unregister_list = null;
			foreach (var pool in Pools) {
				if (pool.autoClear || pool.autoUnregister) {
					pool.Clear(-1, -1);
				}
				if (pool.autoUnregister) {
					if (unregister_list == null) {
						unregister_list = new List<Pool>();
					}
					unregister_list.Add(pool);
				}
			}
			if (unregister_list != null) {
				for (var i = 0; i < unregister_list.Count; ++i) {
					var pool = unregister_list[i];
					Pools.Remove(pool);
					DecayingPools.Remove(pool);
				}
			}
		}

	}

	public abstract class Pool {

		/// <summary>
		/// The share of the surplus still allowed to stay, lowered by PoolManager.Update; trimming
		/// starts at decayThreshold.
		/// </summary>
		public float decayingMaximum { get; set; }
		public float decayThreshold { get; set; }

		public abstract int capacity { get; set; }
		public abstract float decay { get; set; }

		public string name { get; protected set; }

		/// <summary>
		/// Peak active count; the Conditional attribute drops calls to these methods outside editor
		/// builds.
		/// </summary>
		public int requiredCapacity { get; set; }
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void RequiredCapacity_Update() {
			requiredCapacity = Mathf.Max(requiredCapacity, countActive);
		}
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void RequiredCapacity_Reset() {
			requiredCapacity = 0;
		}
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void RequiredCapacity_Log(bool reset = false) {
			if (reset) {
			}
		}

		public bool autoClear { get; set; }
		public bool autoUnregister { get; set; }

		public abstract int count { get; }
		public abstract int countActive { get; }

		public abstract void Clear(int n_inactive = -1, int n_active = 0);

		protected Pool() {}

	}

	public class Pool<T> : Pool
			where T : class {

		/// <summary>
		/// Show may return null to decline an inactive object unless force is true, and its forced
		/// result replaces the stored object.
		/// </summary>
		public abstract class Gate {
			public abstract T Create(object args = null);
			public abstract T Show(T obj, object args = null, bool force = false);
			public virtual void Destroy(T obj) {}
			public virtual void Hide(T obj) {}
		}

		public Gate gate { get; protected set; }

		int _capacity;
		float _decay;

		public Pool(
			Gate gate,
			string name = null,
			int capacity = 0,
			float decay = 0f,
			bool clear = true,
			bool fast = false,
			float decayThreshold = 0.75f
		)
		{
			// The capacity setter and count lock on this, so it must be set first.
			lock_ = active;
			this.gate = gate;
			this.name = (name != null) ? name : typeof(T).ToString();
			// Decay is set before capacity so that the capacity setter sees it.
			this.decay = decay;
			this.capacity = capacity;
			this.autoClear = clear;
			this.fastSearch = fast;
			this.decayThreshold = decayThreshold;
			PoolManager.Register(this);
		}

		public override int capacity {
			get { lock(lock_) return _capacity; }
			// A positive value adds inactive objects up to capacity, e.g. 5 with count 2 creates
			// 3; a negative value sets the magnitude without preallocating. Shrinking destroys
			// inactive objects only without decay, and otherwise Update trims gradually.
			set {
				lock (lock_) {
					var grow = value > 0;
					_capacity = Mathf.Abs(value);
					var delta = _capacity - count;
					if (delta > 0) {
						if (grow) { Preallocate(delta); }
					}
					else if (delta < 0 && decay <= 0f) {
						Clear(-delta);
					}
				}
			}
		}

		void Preallocate(int n) {
			for (var i = 0; i < n; ++i) {
				inactive.AddLast(gate.Create());
			}
		}

		public override float decay {
			get { return _decay; }
			set {
				_decay = value;
				PoolManager.RegisterDecay(this);
			}
		}

		public override void Clear(int n_inactive = -1, int n_active = 0)
		{
			lock (lock_) {
				ClearList(inactive, n_inactive);
				ClearList(active, Mathf.Min(n_active, 0));
			}
		}
		/// <summary>
		/// Destroys from the tail; a negative n means the whole list, and a larger n is capped at
		/// its size.
		/// </summary>
		private void ClearList(LinkedList<T> list, int n)
		{
			n = (n < 0) ? list.Count : Mathf.Min(n, list.Count);
			for (var i = 0; i < n; ++i)
			{
				var obj = list.Last.Value;
				gate.Destroy(obj);
				list.RemoveLast();
			}
		}

		public override int count {
			get { lock (lock_) return active.Count + inactive.Count; }
		}
		public override int countActive {
			get { lock (lock_) return active.Count; }
		}

		/// <summary>
		/// The object-to-node map lets Release look up an object directly; enabling the map builds
		/// it from the current active list.
		/// </summary>
		public bool fastSearch {
			get { lock (lock_) return active_map != null; }
			set {
				lock (lock_) {
					if (value && active_map == null) {
						active_map = new Dictionary<T, LinkedListNode<T>>(active.Count);
						for (var node = active.First; node != null; node = node.Next) {
							active_map[node.Value] = node;
						}
					} else if (!value && active_map != null) {
						active_map = null;
					}
				}
			}
		}

		object lock_;

		LinkedList<T> active = new LinkedList<T>();
		LinkedList<T> inactive = new LinkedList<T>();
		Dictionary<T, LinkedListNode<T>> active_map;

		public System.Collections.Generic.IEnumerable<T> Taken {
			get {
				lock (lock_) {
					var node = active.First;
					while (node != null) {
						yield return node.Value;
						node = node.Next;
					}
				}
			}
		}

		LinkedListNode<T> AddActive(T obj) {
			lock (lock_) {
				var node = active.AddLast(obj);
				if (active_map != null) {
					// overwrite if exists!
					active_map[obj] = node;
				}
				return node;
			}
		}
		void AddActive(LinkedListNode<T> node) {
			lock (lock_) {
				active.AddLast(node);
				if (active_map != null) {
					// overwrite if exists
					active_map[node.Value] = node;
				}
			}
		}
		void RemoveActive(LinkedListNode<T> node) {
			lock (lock_) {
				active.Remove(node);
				if (active_map != null) {
					active_map.Remove(node.Value);
				}
			}
		}

		/// <summary>
		/// Reuses the first inactive node, or creates an object when none is left; Show's result is
		/// ignored here.
		/// </summary>
		public T Take() {
			var _ = PoolManager.Instance;
			T obj;
			lock (lock_) {
				var node = inactive.First;
				if (node == null) {
					obj = gate.Create();
					node = AddActive(obj);
				}
				else {
					inactive.Remove(node);
					AddActive(node);
					obj = node.Value;
				}
				gate.Show(obj);
			}
			return obj;
		}

		/// <summary>
		/// The first inactive object that Show accepts is taken; if none accepts, the first is
		/// forced and Show's result replaces its value.
		/// </summary>
		public T Take(object args) {
			var _ = PoolManager.Instance;
			var obj = (T)null;
			lock (lock_) {

				var node = inactive.First;
				if (node == null) {
					obj = gate.Create(args);
					node = AddActive(obj);
					gate.Show(obj, args, force: true);
					return obj;
				}

				for (; node != null; node = node.Next) {
					obj = node.Value;
					if (gate.Show(obj, args) != null) { break; }
				}

				if (node == null) {
					node = inactive.First;
					obj = gate.Show(node.Value, args, force: true);
					node.Value = obj;
				}
				inactive.Remove(node);
				AddActive(node);

			}
			return obj;
		}

		/*
		returns null on success,
		or obj if it couldn't be found
		*/
		public T Release(T obj) {
			if (obj == null) { return obj; }
			var _ = PoolManager.Instance;
			lock (lock_) {
				LinkedListNode<T> node = null;
				if (active_map != null) {
					if (!active_map.TryGetValue(obj, out node)) {
						node = null;
					}
				} else {
					// Scans backwards, since the objects taken last sit at the tail.
					node = active.Last;
					for (; node != null; node = node.Previous) {
						if (node.Value == obj) {
							break;
						}
					}
				}
				if (node == null) {
					// not found
					return obj;
				}
				// E.g. capacity 4, no decay and 5 objects: the released one is destroyed instead
				// of kept.
				if (decay > 0f || (active.Count + inactive.Count <= _capacity)) {
					gate.Hide(obj);
					RemoveActive(node);
					inactive.AddLast(node);
				} else {
					gate.Destroy(obj);
					RemoveActive(node);
				}
			}
			return null;
		}

	}
}
