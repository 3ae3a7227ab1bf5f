/*
 * Tints a renderer's material while the object is pressed and runs DoAction when the press is
 * released over it. Awake reads the material and its base "_Color", either at once or after
 * waitFrameBeforeInit. Pressing applies selectingColor, and leaving or finishing the press
 * restores the base color.
 */
using UnityEngine;

/// <summary>
/// Базовый класс для реализации кнопок 3D интерфейса и т.д.
/// </summary>
public class BaseSelectedButtonWidget : MonoBehaviour 
{
	private Material _mat;

	private bool _isSelected;

	public Renderer renderObject;
	public int waitFrameBeforeInit;

	public Color selectingColor = new Color(0.5f, 0.5f, 0.5f, 1);

	private Color _baseColor = Color.white;

	protected void SetSelectedState(bool isSelected)
	{
		_isSelected = isSelected;

		// Before Init has run, or when there is no renderer or "_Color" property, only the flag
		// changes.
		if (_mat == null)
			return;

		if (!_mat.HasProperty("_Color"))
			return;

		if (isSelected) {
			_mat.SetColor ("_Color", selectingColor);
		} else {
			_mat.SetColor("_Color", _baseColor);
		}
	}

    protected virtual void DoAction()
    {
    }

	private void TouchAction()
	{
		MgAudioHelper.Click ();
		DoAction ();

		SetSelectedState (false);
	}

	private  void Init()
	{
		if (renderObject == null)
			renderObject = GetComponent<Renderer> ();

		if (renderObject != null) {
			// If no renderer is assigned or found, _mat stays null and tinting is switched off.
			_mat = renderObject.material;
		} else {
			_mat = null;
		}

        if (_mat != null && _mat.HasProperty("_Color"))
        {
                _baseColor = _mat.GetColor("_Color");
        }
    }

    protected virtual void Awake()
	{
		if (waitFrameBeforeInit <= 0) {
			Init ();
		} else {
			// Until the delayed Init runs, presses still record selection but change no color.
			StartCoroutine (MgCoroutineHelper.WaitThenCallback (waitFrameBeforeInit, () => Init()));
		}
	}

	private void OnMouseDownMT()
	{
		SetSelectedState (true);
	}

	private void OnMouseExitMT()
	{
        SetSelectedState (false); 
	}

	/// <summary>
	/// The press runs only if the pointer never left the object, because OnMouseExitMT clears
	/// _isSelected.
	/// </summary>
	private void OnMouseUpAsButtonMT()
	{
		//Нажата отпущена когда объект в состоянии OnMouseExit
		if (_isSelected)
		{
			TouchAction ();
		}
	}
}
