using UnityEngine;
using Mage;

/// <summary>
/// Упрощенный вариант работы с ресайзом несложных объектов в рамках основных исходных 
/// контроллеров.
/// Данный компонент работает в паре с основными компонентами основного исходного кода.
/// Например: адаптация широкоформатых аспектов камер.
/// </summary>
public class MgResizerX : MonoBehaviour 
{
	public Camera workCamera;
	public MageAppAspectRatio[] aspectPosCorrect;
	public MageAppAspectRatio[] aspectScaleCorrect;
	
	float baseUICamSize = 768f; // по умолчанию 768
	float baseUIScale = 1.5f;

	void GetBaseCamSize()
	{
		if (workCamera == null)
		{
			workCamera = Camera.main;
		}
		this.baseUICamSize = MgCommonUtils.CalcCamSizeToUIView(workCamera); // базовое 768
	}
	
	///<summary>
	/// Изменение позиции
	///</summary>
	void Awake()
	{
		var pos = this.transform.localPosition;
		
		// Текущий режим аспекта
		MageAppAspectRatio aspectType = AppState.Instance.Aspect;
		
		//---------------- Вычисление размерности
		GetBaseCamSize();

		//--------------- позиционирование
		if (aspectPosCorrect != null)
		{
			for (int i=0; i<aspectPosCorrect.Length; i++)
			{
				if (aspectType == aspectPosCorrect[i])
				{
				 	this.transform.localPosition = new Vector3(pos.x, pos.y - (MgCommonUtils.baseOrtographicSizeToUI - baseUICamSize), pos.z);
				 	break;
				}
			}
		}

		//--------------- скейлинг
		if (aspectScaleCorrect != null)
		{
			for (int i=0; i<aspectScaleCorrect.Length; i++)
			{
				if (aspectType == aspectScaleCorrect[i])
				{
					float newUIScale = workCamera.aspect / baseUIScale;
					pos = this.transform.localScale;
					pos.x = newUIScale * pos.x;
					transform.localScale = pos; 
					break;
				}
			}
		}
	}
}
