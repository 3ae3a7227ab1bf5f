// Stand-in for the Unity engine: legacy Animation as clip state that advances with time, and an Animator playing the states that the host gives it (not Unity's code).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimationCullingType { }
	public enum AnimatorUpdateMode { }
	public enum AnimatorCullingMode { }

	public class AnimationClip : Object
	{
		public float length { get; internal set; }
		public WrapMode wrapMode;
	}

	public class Avatar : Object { }

	public class AnimationState
	{
		internal Animation owner;
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public float time;
		public bool enabled;
		WrapMode _wrapMode;
		bool wrapSet;

		public float length { get { return clip.length; } }

		public WrapMode wrapMode
		{
			get { return wrapSet ? _wrapMode : (owner.wrapMode != WrapMode.Default ? owner.wrapMode : clip.wrapMode); }
			set { _wrapMode = value; wrapSet = true; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : 0f; }
			set { speed = value * length; }
		}

		internal void Advance(float dt)
		{
			time += dt * speed;
			WrapMode wm = wrapMode;
			if (wm == WrapMode.Loop || wm == WrapMode.PingPong || wm == WrapMode.ClampForever) return;
			if (speed >= 0f ? time >= length : time <= 0f)
			{
				enabled = false;
				time = 0f;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public bool playAutomatically = true;
		public bool animatePhysics;
		public AnimationCullingType cullingType;
		public WrapMode wrapMode;
		AnimationClip _clip;
		readonly List<AnimationState> states = new List<AnimationState>();

		public AnimationClip clip
		{
			get { return _clip; }
			set { _clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
		}

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			var state = this[newName];
			if (state == null)
			{
				state = new AnimationState { owner = this, name = newName };
				states.Add(state);
			}
			state.clip = clip;
		}

		public bool isPlaying { get { return states.Exists(s => s.enabled); } }

		public bool IsPlaying(string name)
		{
			var state = this[name];
			return state != null && state.enabled;
		}

		public bool Play()
		{
			return _clip != null && Play(_clip.name);
		}

		/// <summary>
		/// The mode argument is ignored: every other state is stopped and rewound, whereas in Unity
		/// the default StopSameLayer stops only states on the same layer.
		/// </summary>
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			var state = this[animation];
			if (state == null) return false;
			foreach (var s in states)
			{
				if (s != state) { s.enabled = false; s.time = 0f; }
			}
			state.enabled = true;
			return true;
		}

		public void Stop()
		{
			foreach (var s in states) { s.enabled = false; s.time = 0f; }
		}

		public void Stop(string name)
		{
			var state = this[name];
			if (state != null) { state.enabled = false; state.time = 0f; }
		}

		/// <summary>
		/// Empty here, so no pose is evaluated; Unity's Sample applies the current state of the
		/// enabled animations at once.
		/// </summary>
		public void Sample() { }

		public IEnumerator GetEnumerator()
		{
			return states.GetEnumerator();
		}

		void Start()
		{
			if (playAutomatically) Play();
		}

		void Update()
		{
			foreach (var s in states)
			{
				if (s.enabled) s.Advance(Time.deltaTime);
			}
		}
	}

	public struct AnimatorClipInfo
	{
		internal AnimatorClipInfo(AnimationClip clip) { this.clip = clip; }

		public AnimationClip clip { get; }
	}

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(int fullPathHash, float length, float normalizedTime)
		{
			this.fullPathHash = fullPathHash;
			this.length = length;
			this.normalizedTime = normalizedTime;
		}

		public int fullPathHash { get; }
		public float length { get; }
		public float normalizedTime { get; }

		public bool IsName(string name) { return Animator.StringToHash(name) == fullPathHash || Animator.StringToHash("Base Layer." + name) == fullPathHash; }
	}

	// No animator controller is loaded here: the host gives the animator its states (EngineHost.AddAnimatorState), all on
	// "Base Layer", with no default state and no transition. Nothing plays until Play starts a state; its time then runs
	// on by speed, and on past the clip's end (normalized time over 1). Without a state every state and clip info is empty.
	public class Animator : Behaviour
	{
		internal readonly List<(string name, AnimationClip clip)> states = new List<(string, AnimationClip)>();
		int current = -1;
		float time;

		public float speed = 1f;
		public AnimatorUpdateMode updateMode;
		public bool applyRootMotion;
		public Avatar avatar;
		public Vector3 bodyPosition;
		public Quaternion bodyRotation = Quaternion.identity;
		public AnimatorCullingMode cullingMode;
		public bool fireEvents = true;
		public Vector3 rootPosition;
		public Quaternion rootRotation = Quaternion.identity;

		/// <summary>
		/// FNV-1a over the name's UTF-16 chars, so a hash number taken from a Unity project need
		/// not match the values made here.
		/// </summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		/// <summary>
		/// The "Base Layer." prefix is always added, so a full path such as "Base Layer.Run" is not
		/// found here, though Unity's Play accepts it.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(StringToHash("Base Layer." + stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int found = states.FindIndex(s => StringToHash("Base Layer." + s.name) == stateNameHash);
			if (found < 0)
			{
				Debug.LogWarning("Animator.Play: state could not be found");
				return;
			}
			current = found;
			time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * states[current].clip.length;
		}

		public void Update(float deltaTime)
		{
			if (current >= 0) time += deltaTime * speed;
		}

		void Update()
		{
			Update(Time.deltaTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (current < 0) return new AnimatorStateInfo();
			var (name, clip) = states[current];
			return new AnimatorStateInfo(StringToHash("Base Layer." + name), clip.length, clip.length > 0f ? time / clip.length : 0f);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			return current < 0 ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(states[current].clip) };
		}

		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
	}
}
