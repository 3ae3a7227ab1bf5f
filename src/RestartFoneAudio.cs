using UnityEngine;

/// <summary>
/// Перезапускат проигрывание фоновой музыки для указанного уровня.
/// </summary>
public class RestartFoneAudio : MonoBehaviour 
{
	private AudioSource _audio;
	public int foneAudioLevel = 1;
	private bool _statePause;
	private bool _statePrevPlaying;

	void Awake()
	{
		_audio = this.GetComponent<AudioSource>();
		_statePause = false;
		_statePrevPlaying = false;
	}

	void Update()
	{
		if (_audio == null)
		{
			_audio = this.GetComponent<AudioSource>();
			return;
		}
		
		//--------------- находимся не на целевом уровне, ставим на паузу
		if (!_statePause && (foneAudioLevel != Application.loadedLevel))
		{
			_statePause = true;
			_statePrevPlaying = _audio.isPlaying; 
			_audio.Pause();
		}
		else if (_statePause && (foneAudioLevel == Application.loadedLevel))
		{
			_statePause = false;
			if (_statePrevPlaying)
				_audio.Play();
		}
	}
}
