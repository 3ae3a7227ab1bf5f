using UnityEngine;

/// <summary>
/// Кнопка для регулировки источников звука.
/// </summary>
[DisallowMultipleComponent]
public class AudioModeButton : ButtonWidget
{
	[FullInspector.InspectorCategory("Action")]
	public string uriAudioObject;

	/// <summary>
	/// Задержка в сек. через которое запускается музыка при первом старте сцены.
	/// </summary>
	[FullInspector.InspectorComment("Время в сек. через которое запускается музыка при первом старте сцены")]
	[FullInspector.InspectorCategory("Action")]
	public float delayStartAudio = 0.5f;

	/// <summary>
	/// Текстура выключенного звука
	/// </summary>
	[FullInspector.InspectorDivider]
	[FullInspector.InspectorCategory("Action")]
	public Texture2D off;
	
	/// <summary>
	/// Текстура включенного звука.
	/// </summary>
	[FullInspector.InspectorCategory("Action")]
	public Texture2D on;

	/// <summary>
	/// Таймер заморозки таймера останова аудио потока.
	/// Если время прошло, то останавливаем аудио поток.
	/// </summary>
	[FullInspector.InspectorCategory("Action")]
	public float pauseTimeWait = 15f;

	private Renderer _widgetRenderer;
	private static int _mode = 1;

	protected override bool DoBreakTouch()
	{
		return (GlobalSingletonBehaviourStd<AppState>.Instance.IsShowUIView || GlobalSingletonBehaviourStd<AppState>.Instance.lockWidgets);
	}

	static AudioSource _audio = null;
	static bool isFirstRun = true;

	/// <summary>
	/// Проверяем доступность аудио потока.
	/// </summary>
	/// <value><c>true</c> if prepared audio; otherwise, <c>false</c>.</value>
	private bool PreparedAudio
	{
		get
		{
			if (_audio == null || _widgetRenderer == null)
			{
				return false;
			}
			
			if (_audio.clip == null)
			{
				return false;
			}

			if (string.IsNullOrEmpty(_audio.clip.name))
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Переключение аудио поток.
	/// </summary>
	protected override void DoTouch()
	{
		// текущий режим инвертируем
		_mode = (_mode + 1) % 2;

		if(!this.PreparedAudio) return;

		if (_mode == 1)
		{
			_widgetRenderer.material.mainTexture = on;
		}
		else
		{
			_widgetRenderer.material.mainTexture = off;
		}
		PlayerPrefs.SetInt(_audio.clip.name, _mode);
		PlayerPrefs.Save();
		
		// Сделано так потому что иногду бывает паузы позтоянно при запуске и от того заметны тормоза
		if (_mode == 1)
		{
			if (pauseTimeWait < ((System.DateTime.Now - _startTime).TotalSeconds))
			{
				_audio.Stop();
			}
			_audio.Play();
		}
		else
		{
			_audio.Pause();
			_startTime = System.DateTime.Now;
		}
	}

	private static System.DateTime _startTime = System.DateTime.Now;

	protected override void DoStart()
	{
		base.DoStart();
		
		_widgetRenderer = widgetSettings.widget.GetComponent<Renderer>();
			
		//----------------
		if (_audio == null)
		{
			GameObject prefabAudio = UnityEngine.Resources.Load(uriAudioObject) as GameObject;
			if (prefabAudio != null)
			{
				string audioObjectName = string.Concat(AppConfig.prefixFVTAutoObject, prefabAudio.name); 
				prefabAudio = GameObject.Instantiate(prefabAudio);
				prefabAudio.name = audioObjectName;
				DontDestroyOnLoad(prefabAudio);
				_audio = prefabAudio.GetComponent<AudioSource>();
			}
		}
		if(!this.PreparedAudio) return;

		_mode = PlayerPrefs.GetInt(_audio.clip.name, 1);
		//------------- применяем состояние для всех кнопок
		if (_mode == 1)
		{
			_widgetRenderer.material.mainTexture = on;
		}
		else
		{
			_widgetRenderer.material.mainTexture = off;
		}

		//------------------- первый старт 
		if (isFirstRun)
		{
			_startTime = System.DateTime.Now;
			isFirstRun = false;
			// если звуковой поток запущен то включаем его, поскольку изначально он отрезапущен
			if (_mode == 1)
			{
				if (delayStartAudio > 0.01f)
				{
					StartCoroutine(MgCoroutineHelper.WaitThenCallback(delayStartAudio, ()=>
					{
						_audio.Play();
					}));
				}
				else
				{
					_audio.Play();
				}
			}
		}
	}
}
