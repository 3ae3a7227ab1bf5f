/*
 * SetFade adds a SoundFader to a transform when it has none and sets its target volume. Each
 * frame, Update moves the volume of the AudioSource beside it toward that target.
 */
using UnityEngine;

// Fades the AudioSource it sits beside to a target volume.
public class SoundFader : MonoBehaviour
{
	public float target_volume = 1f;
	public float fade_speed = 1f;

	AudioSource audio_source;

	public static void SetFade(Transform tfm, float volume)
	{
		if (tfm == null) {
			return;
		}

		SoundFader fader = tfm.GetComponent<SoundFader>();
		if (fader == null) {
			fader = tfm.gameObject.AddComponent<SoundFader>();
		}
		fader.target_volume = volume;
	}

	void Update()
	{
		if (audio_source == null) {
			audio_source = GetComponent<AudioSource>();
			if (audio_source == null) {
				return;
			}
		}
		// The volume changes by at most fade_speed per second; at 1 it fades from 0 to 1 in one
		// second.
		audio_source.volume = Mathf.MoveTowards(audio_source.volume, target_volume, fade_speed * Time.deltaTime);
	}
}
