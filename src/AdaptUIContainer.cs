using UnityEngine;

public class AdaptUIContainer : MonoBehaviour 
{
	private Vector3 _sclOrig;
	private Vector3 _posOrig;
	private float _sclAdapt;

	[Header("Камера, к которой привязан scale & pos.")]
	public Camera workCamera;

	/// <summary>
	/// Размер камеры в UI режиме к которому необходимо адаптировать контейнер.
	/// </summary>
	public float baseUICamSize = 768f;
	
	public float sensitivityCamSize = 0.1f;
	
	float camSize_prev;

	/// <summary>
	/// Если true то применяется алгоритм позиционирования контейнера
	/// </summary>
	[Tooltip("Если true то применяется алгоритм позиционирования контейнера")]
	public bool shiftAtDeltaCamSize = true;

	/// <summary>
	/// в приложении адаптивное изменение камеры для аспектов
	/// </summary>
	[Tooltip("в приложении адаптивное изменение камеры для аспектов")]
	public bool adaptiveCamSize = true;

	/// <summary>
	/// в приложении адаптивное изменение позиции камеры для аспектов
	/// </summary>
	[Tooltip("в приложении адаптивное изменение позиции камеры для аспектов")]
	public bool adaptiveShiftCamSize = true;
	
	
	private bool _waitInit = true;
	
	private void OnAdaptScale()
	{
		camSize_prev = workCamera.orthographicSize; // очередное значение orthographicSize
		
		_sclAdapt = workCamera.orthographicSize/ this.baseUICamSize;
		
		transform.localScale = _sclAdapt * _sclOrig;

		// корректировка аспекта
		if (workCamera.aspect > 1.79f)
		{
			transform.localScale = (workCamera.aspect / 1.79f) * transform.localScale;
		}
	}
	
	private void OnCameraSizeToUIView()
	{
		this.baseUICamSize = MgCommonUtils.CalcCamSizeToUIView(this.workCamera); // базовое 768
		if (!_waitInit)	this.OnAdaptScale();
	}
	
	
#region Unity Event
	
	void Awake()
	{
		// в случае если камера не присоединена
		if (workCamera == null)
		{
			workCamera = Camera.main;
		}
		
		_sclOrig = transform.localScale;

		Messenger.AddListener("mg_uiCamSizeToUIView", OnCameraSizeToUIView);
	}

	void Start()
	{
		this.baseUICamSize = MgCommonUtils.CalcCamSizeToUIView(this.workCamera); // базовое 768

		// смещение позиции контейнера
		if (this.shiftAtDeltaCamSize)
		{
			var pos0 = this.transform.localPosition;
			var deltaPos = this.adaptiveCamSize ? this.baseUICamSize - MgCommonUtils.baseOrtographicSizeToUI : workCamera.orthographicSize - MgCommonUtils.baseOrtographicSizeToUI;
			if (this.adaptiveShiftCamSize)
			{
				deltaPos += workCamera.transform.position.y - workCamera.transform.localPosition.y; 
			}
			this.transform.localPosition = new Vector3(pos0.x, pos0.y + deltaPos, pos0.z);
		}

		StartCoroutine(MgCoroutineHelper.WaitEndOfFrameThenCallback(()=>
		{
			this.OnAdaptScale();
			_waitInit = false;
		}));
	}

	void LateUpdate()
	{
		if (_waitInit)
		{
			return;
		}
		
		if (Mathf.Abs(camSize_prev - workCamera.orthographicSize) > this.sensitivityCamSize)
		{
			OnAdaptScale();
		}
	}
	
	void OnDestroy()
	{
		if (Messenger.eventTable.ContainsKey("mg_uiCamSizeToUIView"))
		{
			Messenger.RemoveListener("mg_uiCamSizeToUIView", OnCameraSizeToUIView);
		}
	}
	
#endregion Unity Event
}
