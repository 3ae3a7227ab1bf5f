// Stand-in for the Unity engine: audio clips and sources as state that advances with time (not Unity's code).
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Custom = 2 }

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		/// <summary>
		/// This is a plain field with no clamp, whereas Unity's volume property keeps values
		/// between 0 and 1.
		/// </summary>
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float maxDistance = 500f;
		public float time;

		bool playing;
		bool paused;

		public bool isPlaying { get { return playing && !paused; } }

		public void Play()
		{
			if (clip == null) return;
			playing = true;
			paused = false;
		}

		public void Pause() { paused = true; }

		public void Stop()
		{
			playing = false;
			paused = false;
			time = 0f;
		}

		void Awake()
		{
			if (playOnAwake) Play();
		}

		void Update()
		{
			if (!isPlaying) return;
			if (clip == null) { Stop(); return; }
			time += Time.deltaTime * pitch;
			if (time >= 0f && time < clip.length) return;
			if (!loop) { Stop(); return; }
			time %= clip.length;
			if (time < 0f) time += clip.length;
		}
	}
}
