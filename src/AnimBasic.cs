using UnityEngine;
using System;

public abstract class AnimBasic {

	public bool anim_was_specified;
	public string anim_name;

	public abstract float   length          { get; }
	public abstract float   speed           { get; set; }
	public abstract float   normalizedSpeed { get; set; }

	public abstract float   time            { get; set; }
	public abstract float   normalizedTime  { get; set; }

    public abstract WrapMode wrapMode       { get; set; }
	public abstract AnimationClip clip      { get; }

	public abstract Transform transform     { get; }
	public abstract GameObject gameObject   { get; }

	public abstract bool	enabled         { get; set;	}
	public abstract bool	isPlaying       { get; }

    /// <summary>
    /// Plays the wrapped anim from the beginning, with the specified anim speed (or any speed that makes sense: time, possibly normalized time).
    /// </summary>
    /// <param name="anim_speed">Anim speed.</param>
    /// <param name="speed_is_time">If set to <c>true</c> anim_speed is interpreted as an absolute time.</param>
    public abstract void Play(float anim_speed, bool speed_is_time);

	/// <summary>
	/// Stops playing the wrapped anim.
	/// </summary>
	public abstract void Stop();

	/// <summary>
	/// Factory method for creating the appropriate anim wrapper instance given a game object and anim name,
	/// instantiating legacy Animation or new Animator wrapper instances as needed.
	/// To get the current anim instead of a specific one, make anim_name empty.
	/// </summary>
	/// <param name="obj">Object with Animation or Animator component.</param>
	/// <param name="anim_name">Anim name, or current anim if empty.</param>
	/// <returns>Appropriate wrapper instance, if possible (if there is a playing or specific anim), otherwise null.</returns>
	public static AnimBasic Create(GameObject obj, string anim_name) {

		Animation animation = obj.GetComponent<Animation>();
		if (animation != null) {
			var m = new AnimOld(animation, anim_name);
            if (string.IsNullOrEmpty(m.anim_name)) {
                return null;
            }
			return m;
		}

		Animator animator = obj.GetComponent<Animator>();
		if (animator != null) {
			var m = new AnimNew(animator, anim_name);
            if (string.IsNullOrEmpty(m.anim_name)) {
                return null;
            }
			return m;
		}

		if (Debug.isDebugBuild) {
            Debug.LogError(string.Format("anim {0}: object {1} has no Animation or Animator component!", anim_name, obj.name));
		}

		return null;

	}

	/// <summary>
	/// Wraps the current value of the anim time to be within the range,
    /// depending on the anim's wrapping mode.
	/// </summary>
	public float WrapAnimTime() {

		// get current anim time
		float t = time;

		// get length
		float l = length;

        WrapMode wm = wrapMode;
        if (wm == WrapMode.Default && clip != null) {
            wm = clip.wrapMode;
        }

        switch (wm) {

        case WrapMode.Loop:
            // if t is not in the range [0, l), subtract or add l.
            t %= l;
            if (t < 0) {
                t += l;
            }
            break;

        case WrapMode.PingPong:
            // go to range [0, 2 * l), then fold it back in half.
            float l2 = 2 * l;
            t %= l2;
            if (t < 0) {
                t += l2;
            }
            if (t > l) {
                t = l2 - t;
            }
            break;

        default:
            // clamp to the range
            t = Mathf.Clamp(t, 0, l);
            break;
        }

        return t;
	}

}
public class AnimOld : AnimBasic {

	public Animation animation;
	public AnimationState state;

	public AnimOld(Animation animation, string anim_name) {

		this.anim_was_specified = !string.IsNullOrEmpty(anim_name);

		if (!anim_was_specified) {
			// take the first anim that is playing

			foreach (AnimationState nextState in animation) {
				if (animation.IsPlaying(nextState.name)) {
					anim_name = nextState.name;
					break;
				}
			}
		}

		this.anim_name = anim_name;
		this.animation = animation;

		if (!string.IsNullOrEmpty(anim_name)) {
			state = animation[anim_name];
            if (state == null)
            {
                // try to load a separate anim
                var anim_clip = Resources.Load<AnimationClip>("Animations/" + anim_name);
                if (anim_clip != null)
                {
                    animation.AddClip(anim_clip, anim_name);
                    state = animation[anim_name];
                }
            }
            if (state == null)
            {
                this.anim_name = string.Empty;
            }
		}
	}

	public override float length {
		get {
			return state.length;
		}
	}

	public override float speed {
		get {
			return state.speed;
		}
		set {
			state.speed = value;
		}
	}

	public override float normalizedSpeed {
		get {
			return state.normalizedSpeed;
		}
		set {
			state.normalizedSpeed = value;
		}
	}

	public override float time {
		get {
			return state.time;
		}
		set {
			state.time = value;
		}
	}

	public override float normalizedTime {
		get {
			return state.normalizedTime;
		}
		set {
			state.normalizedTime = value;
		}
	}

	public override WrapMode wrapMode {
		
		get {
			return state.wrapMode;
		}

        set {
            float t = WrapAnimTime();
            state.wrapMode = value;
            time = t;
		}
	}

	public override AnimationClip clip {
		get {
			return state.clip;
		}
	}

	public override UnityEngine.Transform transform {
		get {
			return animation.transform;
		}
	}

	public override GameObject gameObject {
		get {
			return animation.gameObject;
		}
	}

	public override bool enabled {
		get {
			return animation.enabled;
		}
		set {
			animation.enabled = value;
		}
	}

	public override bool isPlaying {
		get {
			return animation.isPlaying;
		}
	}

    public override void Play(float anim_speed, bool speed_is_time) {

        if (speed_is_time) {
            anim_speed *= length;
        }

        speed = anim_speed;

        if (anim_speed < 0) {
            time = length;
        }

        animation.Play(anim_name, PlayMode.StopAll);
    }

	public override void Stop() {
		animation.Stop(anim_name);
	}

}
public class AnimNew : AnimBasic {

	public Animator animator;
	public AnimatorStateInfo asi;
    private int _hash;
    private AnimationClip _clip;
    private WrapMode _wrap_mode;

	public AnimNew(Animator animator, string anim_name) {

		this.anim_was_specified = !string.IsNullOrEmpty(anim_name);

		if (!this.anim_was_specified) {
			AnimatorClipInfo[] ai = animator.GetCurrentAnimatorClipInfo(0);
			if (ai.Length > 0) {
				AnimationClip clip = ai[0].clip;
				if (clip != null) {
					anim_name = clip.name;
				}
			}
		}

		this.anim_name = anim_name;
        _hash = Animator.StringToHash("Base Layer." + anim_name);

		this.animator = animator;
		Asi();
        Clip();
        if (_clip != null) {
            _wrap_mode = _clip.wrapMode;
        }
	}

    private AnimatorStateInfo asiC { get { return animator.GetCurrentAnimatorStateInfo(0); } }
    private AnimatorStateInfo asiN { get { return animator.GetNextAnimatorStateInfo(0); } }

	private AnimatorStateInfo Asi() {
        var asi1 = asiC;
        this.asi = asi1.fullPathHash == _hash ? asi1 : asiN;
        return this.asi;
    }

    private AnimationClip GetClip(AnimatorClipInfo[] ai) { return ai.Length == 0 ? null : ai[0].clip; }
    private AnimationClip clipC { get { return GetClip(animator.GetCurrentAnimatorClipInfo(0)); } }
    private AnimationClip clipN { get { return GetClip(animator.GetNextAnimatorClipInfo(0)); } }

    private AnimationClip Clip()
    {
        var c = clipC;
        _clip = c != null && c.name == anim_name ? c : clipN;
        return _clip;
    }

	public override float length {
		get {
			return asi.length;
		}
	}

	public override float speed {
		get {
			return animator.speed;
		}
		set {
			animator.speed = value;
		}
	}

	public override float normalizedSpeed {
		get {
			return this.speed / this.length;
		}
		set {
			this.speed = value * this.length;
		}
	}

	public override float time {
		get {
			return this.normalizedTime * this.length;
		}
		set {
			this.normalizedTime = value / this.length;
		}
	}

	public override float normalizedTime {
		get {
			return Asi().normalizedTime;
		}
        set {
			animator.Play(asi.fullPathHash, 0, value);
		}
	}

	public override WrapMode wrapMode {

        get {
            return clip == null ? _wrap_mode : clip.wrapMode;
		}

        set {
            if (clip == null) {
                _wrap_mode = value;
                return;
            }

            float t = WrapAnimTime();
            clip.wrapMode = value;
            time = t;
		}

	}

    public override AnimationClip clip {
        get {
            return _clip;
        }
    }

	public override UnityEngine.Transform transform {
		get {
			return animator.transform;
		}
	}

	public override GameObject gameObject {
		get {
			return animator.gameObject;
		}
	}

	public override bool enabled {
		get {
			return animator.enabled;
		}
		set {
			animator.enabled = value;
		}
	}

	public override bool isPlaying {
		get {
			Asi();
            if (!asi.IsName(anim_name)) {
				return false;
			}
            if (speed >= 0) {
                return asi.normalizedTime < 1.0f;
            }
            else {
                return asi.normalizedTime > 0.0f;
            }
		}
	}

    public override void Play(float anim_speed, bool speed_is_time) {

        try {
            animator.Play(anim_name, 0, 0f);
            animator.Update(0f);
        }
        catch {
            return;
        }

        Asi();
        Clip();
        wrapMode = _wrap_mode;

        if (speed_is_time) {
            anim_speed *= length;
        }

        speed = anim_speed;

        if (anim_speed < 0) {
            time = length;
        }
    }

	public override void Stop() {
		animator.speed = 0.0f;
	}

}
