/*
 * Plays scenario animations and sounds, scaled by a global animation speed and sound volume that
 * are kept as ScenarioPlayer float variables defaulting to 1. PlayWithSound builds an AnimBasic
 * wrapper, starts it, then plays the sound of the same name, pitched so it lasts as long as the
 * animation. Each sound gets its own object under the main camera, destroyed once playback ends
 * unless it loops.
 */
using UnityEngine;
using Beldero.Utils;

public static class ScenarioUtils {

	public static float AnimSpeed {

		get {
            return ScenarioPlayer.GetFloatVar("[animspeed]", 1.0f, false);
		}

		set {

			ScenarioPlayer.SetFloatVar("[animspeed]", value, false);
		}
	}

	public static float SoundVolume {

		get {
            return ScenarioPlayer.GetFloatVar("[soundvolume]", 1.0f, false);
		}

		set {
			ScenarioPlayer.SetFloatVar("[soundvolume]", value, false);
		}
	}

	public static AudioSource PlaySound(string audio_path, float volume = 1, float speed = 1, bool speed_is_time = false, bool loop = false, float? time_start = null) {
		AudioClip audio_clip = Resources.Load("Sounds/" + audio_path) as AudioClip;
		return PlaySound(audio_clip, volume, speed, speed_is_time, loop, time_start);
	}

	public static AudioSource PlaySound(AudioClip audio_clip, float volume = 1, float speed = 1, bool speed_is_time = false, bool loop = false, float? time_start = null) {

		if (audio_clip == null) {
			return null;
		}

		Camera cam = Camera.main;
		if (cam == null) {
			return null;
		}

		GameObject go = new GameObject("Audio:" + audio_clip.name);
		go.transform.ResetToParent(cam.transform);

		AudioSource audio_source = go.AddComponent<AudioSource>();
		audio_source.clip = audio_clip;
		audio_source.volume = volume * SoundVolume;
        if (time_start != null)
        {
            audio_source.time = (float)time_start;
        }

		// With speed_is_time the speed argument is a duration: the swap turns it into a pitch that
		// stretches the clip over that duration, e.g. a 2 s clip with speed 4 gives pitch 0.5 and
		// a 4 s wait.
		float wait_time = audio_clip.length / speed;
		if (speed_is_time) {
			float f = speed;
			speed = wait_time;
			wait_time = f;
		}

        audio_source.loop = loop;
		audio_source.pitch = speed;
		if (!loop) {
			// The extra half second lets playback finish; Abs covers negative pitch for reverse
			// play.
			Object.Destroy(go, Mathf.Abs(wait_time) + 0.5f);
		}
		audio_source.Play();

		return audio_source;
	}

	public static AnimBasic PlayWithSound(GameObject obj, string anim_name, float anim_speed = 1, bool speed_is_time = false, WrapMode wrap_mode = WrapMode.Default, float sound_volume = 1, bool unhide = false, float? time_start = null) {

		AnimBasic wrapper = AnimBasic.Create(obj, anim_name);
		if (wrapper == null) {
			return null;
		}

		if (unhide) {
			ObjectUtils.EnableAllComponents(obj, true, false, true, true);
		}
		else {
			wrapper.enabled = true;
		}

		wrapper.wrapMode = wrap_mode;

		if (speed_is_time) {
			// A duration becomes a rate, which Play multiplies by the anim length; the global
			// AnimSpeed only scales plain speeds.
			anim_speed = 1.0f / anim_speed;
		}
		else {
			anim_speed *= AnimSpeed;
		}

        wrapper.Play(anim_speed, speed_is_time);

		// Applied after Play, because Play restarts the anim from its start, or its end for
		// negative speed.
		if (time_start != null) {
            wrapper.time = (float)time_start;
		}

		// In both branches sound_speed becomes the anim's duration in seconds, e.g. length 4 at
		// speed 2 gives 2 s, and PlaySound takes it as a time.
		float sound_speed = 0;
		if (speed_is_time) {
			sound_speed = Mathf.Abs(1 / anim_speed);
		}
		else {
			sound_speed = wrapper.length / Mathf.Abs(anim_speed);
		}

		// sign
		sound_speed *= Mathf.Sign(anim_speed);

		PlaySound(anim_name, sound_volume, sound_speed, true, wrap_mode == WrapMode.Loop, null);

		return wrapper;
	}

}
