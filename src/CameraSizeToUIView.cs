/*
 * Sets the orthographic size of the object's own camera, or of the main camera, once in Awake.
 */
using UnityEngine;

public class CameraSizeToUIView : MonoBehaviour {
	
	Camera _cam;

	void Awake()
	{
		_cam = gameObject.GetComponent<Camera>();
		if (_cam == null)
		{
			_cam = Camera.main;
		}
		
		//------------ установка параметров камеры
		_cam.orthographicSize = MgCommonUtils.CalcCamSizeToUIView(_cam);
	}
}
