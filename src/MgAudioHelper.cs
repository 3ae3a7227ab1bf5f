using UnityEngine;

public static class MgAudioHelper
{
    private static AudioSource _audioSourceClick = null;

    private static bool _InitAudioClick(string audioObjectName = defAudioObjectName, string audioClipPath = "")
    {
        if (string.IsNullOrEmpty(audioClipPath))
            audioClipPath = AppSettings.Instance.UI.UriClick;

        GameObject clickObject = GameObject.Find(audioObjectName);
        if (!clickObject)
        {
            clickObject = new GameObject(audioObjectName, typeof(AudioSource));
            Object.DontDestroyOnLoad(clickObject);

            _audioSourceClick = clickObject.GetComponent<AudioSource>();
            _audioSourceClick.playOnAwake = false;
            _audioSourceClick.rolloffMode = AudioRolloffMode.Custom;
            _audioSourceClick.maxDistance = 1000000;
            _audioSourceClick.clip = Resources.Load<AudioClip>(audioClipPath);
        }
        else
            _audioSourceClick = clickObject.GetComponent<AudioSource>();

        return _audioSourceClick != null;
    }

    /// <summary>Инициализация при другом имени объекта</summary>
    /// <param name="audioObject">Объект с которым звуки должны ассоциироваться</param>
    /// <returns>Результат, определяющий, что настройка прошла успешно</returns>
    public static bool InitAudioClick(GameObject audioObject)
    {
        if (audioObject)
            _audioSourceClick = audioObject.GetComponent<AudioSource>();
        else
            _InitAudioClick();

        return _audioSourceClick != null;
    }

    public static void ResetAudioClick()
    {
        _audioSourceClick = null;
    }

    private const string defAudioObjectName = "_auto_AudioClick";

    /// <summary>Проигрывание Click и инициализация, при необходимости</summary>
    /// <param name="volume">Громкость воспроизведения, по умолчанию - 1.0</param>
    /// <param name="audioObject">Объект с которым звуки должны ассоциироваться по умолчанию создавать свой объект</param>
    public static void Click(float volume = 1f, GameObject audioObject = null)
    {
        bool initialized = true;
        if (!_audioSourceClick)
        {
            initialized = InitAudioClick(audioObject);
        }
        if (initialized)
        {
            _audioSourceClick.volume = volume;
            _audioSourceClick.Play();
        }
    }

    /// <summary> Проигрывание звуковых эффектов - опции </summary>
    /// <param name="clip">Ассоциированный клип</param>
    /// <param name="volume">Громкость воспроизведения, по умолчанию - 1.0</param>
    /// <param name="loop">Зациклить воспроизведение.По умолчанию false.</param>
    /// <param name="speed">Скорость воспроизведения.По умолчанию 1.</param>
    /// <param name="autoDestroy"> Объект будет уничтожен.По умолчанию true.</param>
    /// <param name="audioObject">Объект с которым звуки должны ассоциироваться по умолчанию создавать свой объект</param>
    /// <param name="maxDistance">Допустимая дистанция, звук выключится, если на большем расстоянии</param>
    public static AudioSource Play(AudioClip clip, float volume = 1f, bool loop = false, float speed = 1f, bool autoDestroy = true, GameObject audioObject = null, float maxDistance = 1000000f)
    {
        if (clip == null)
            return null;

        if (!audioObject)
        {
            Camera cam = Camera.main;
            if (cam == null)
                return null;
            audioObject = new GameObject("_auto__audio_" + clip.name);

            audioObject.transform.parent = cam.transform;
            audioObject.transform.localPosition = Vector3.zero;
            audioObject.transform.localScale = Vector3.one;
            audioObject.transform.localRotation = Quaternion.identity;
        }

        AudioSource audioSource = audioObject.GetComponent<AudioSource>();
        if (!audioSource)
        {
            audioObject.AddComponent<AudioSource>();
            audioSource = audioObject.GetComponent<AudioSource>();

            audioSource.playOnAwake = false;
            audioSource.rolloffMode = AudioRolloffMode.Custom;
            audioSource.maxDistance = maxDistance;
        }
        audioSource.clip = clip;
        audioSource.volume = volume;

        float duration = clip.length / speed;

        audioSource.loop = loop;
        audioSource.pitch = speed;

        if (autoDestroy)
            Object.Destroy(audioObject, duration + 0.2f);

        audioSource.Play();

        return audioSource;
    }
}
