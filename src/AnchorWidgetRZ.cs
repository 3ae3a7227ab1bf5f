/*
 * Positions and optionally rescales a world-space object against the screen edges of a camera, or
 * beside another widget, with an offset and a scale chosen per aspect ratio. Start waits
 * waitFrameToResize frames through a coroutine and then runs _ResizeWidget. That method places the
 * renderer's bounds against the chosen screen point, adds the per-aspect offset in parent space,
 * and multiplies the scale by a per-aspect coefficient. ResizeWidget runs the same layout at most
 * once per instance, guarded by __isResize. Other widgets call it so that a neighbour is laid out
 * before they read its position.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using FullInspector;


public class AnchorWidgetRZ : BaseBehavior
{
	[SerializeField]
	[HideInInspector]
	Dictionary<MageAppAspectRatio, Vector3> _offset;
	/// <summary>
	/// Whenever this is read, the getter creates the dictionary and adds an AspectOthers entry of
	/// zero if either is missing, so offset[AspectOthers] can always be indexed.
	/// </summary>
	[InspectorOrder(3)]
	[ShowInInspector]
	public Dictionary<MageAppAspectRatio, Vector3> offset
	{
		get
		{
			if (null == _offset)
			{
				_offset = new Dictionary<MageAppAspectRatio, Vector3>();
			}
			if (!_offset.ContainsKey(MageAppAspectRatio.AspectOthers))
			{
				_offset.Add(MageAppAspectRatio.AspectOthers, Vector3.zero);
			}
			return _offset;
		}
		set { _offset = value; }
	}

	[SerializeField]
	[HideInInspector]
	Dictionary<MageAppAspectRatio, Vector3> _scaleCoef;
	/// <summary>
	/// Like offset, but the AspectOthers default is Vector3.one, so an unset aspect leaves the
	/// scale unchanged.
	/// </summary>
	[InspectorOrder(3)]
	[ShowInInspector]
	[InspectorShowIf("applyScaleCoef")]
	public Dictionary<MageAppAspectRatio, Vector3> scaleCoef
	{
		get
		{
			if (null == _scaleCoef)
			{
				_scaleCoef = new Dictionary<MageAppAspectRatio, Vector3>();
			}
			if (!_scaleCoef.ContainsKey(MageAppAspectRatio.AspectOthers))
			{
				_scaleCoef.Add(MageAppAspectRatio.AspectOthers, Vector3.one);
			}
			return _scaleCoef;
		}
		set { _scaleCoef = value; }
	}
	private Camera _workCamera;
	/// <summary>
	/// Falls back lazily to Camera.main the first time it is read without a value.
	/// </summary>
	[InspectorOrder(4)]
	public Camera WorkCamera
	{
		get
		{
			if (null == _workCamera)
			{
				_workCamera = Camera.main; 
			}
			return _workCamera;
		}
		private set { _workCamera = value; }
	}

	/// <summary>
	/// Set at the end of _ResizeWidget, so later ResizeWidget calls do nothing.
	/// </summary>
	private bool __isResize = false;
	
	/// <summary>
	/// кол-во кадров ожидания перед изменением размера. 
	/// Hеобходим для синхронизации с корректным значением камеры!
	/// </summary>
	[InspectorTooltip("кол-во кадров ожидания перед изменением размера." +
		" Hеобходим для синхронизации с корректным значением камеры!")]
	[InspectorOrder(1)]
	public int waitFrameToResize = 1;

	/// <summary>
	/// Использовали XY-параметры оси.
	/// </summary>
	[Serializable]
	public enum AnchorType
	{
		None,
		TopLeft,
		TopMidle,
		TopRight,
		BottomLeft,
		BottomMidle,
		BottomRight,
		Center,
		LeftMidle,
		RightMidle,
		RelativeLeft,
		RelativeRight,
		RelativeBottom,
		RelativeTop,
	}

	[InspectorOrder(2)]
	public AnchorType anchor = AnchorType.TopRight;

	[InspectorOrder(1.1)]
	public GameObject relativeWidget;

	public bool applyScaleCoef = false;

	void _ResizeWidget()
	{
		// The offset lookup falls back to AspectOthers when the current aspect has no entry of its
		// own.
		MageAppAspectRatio aspect = MgCommonUtils.GetAspectRatio(WorkCamera);

		if (!offset.ContainsKey(aspect))
		{
			aspect = MageAppAspectRatio.AspectOthers;
		}

		// For example, a camera aspect of 2.0 uses the AspectOthers offset even if its own ratio
		// has an entry.
		if (WorkCamera.aspect > 1.85f)
		{
			// Самый широкий аспект используемый в игре, 
			// если аспект шире, используем настройку по умолчанию
			aspect = MageAppAspectRatio.AspectOthers;
		}

		Vector3 localOffset = offset[aspect];
		Vector3 resultPosition = transform.position;
		Vector3 relativeWidgetPosition = Vector3.zero;
		AnchorWidget relativeAnchoredWidgetScript = null;
		Renderer componentRenderer = GetComponent<Renderer>();
		Renderer relativeComponentRenderer = null;


		// The relative widget is resized first, through its AnchorWidget component if it has one,
		// so the position read below already reflects its own layout.
		if (relativeWidget)
		{
			relativeAnchoredWidgetScript = relativeWidget.GetComponent<AnchorWidget>();
			if (relativeAnchoredWidgetScript)
			{
				relativeAnchoredWidgetScript.ResizeWidget();
			}
			relativeComponentRenderer = relativeWidget.GetComponent<Renderer>();

			relativeWidgetPosition = relativeWidget.transform.position;
		}

		// Without a renderer no anchoring is done, but the offset and the scale are still applied.
		if (componentRenderer)
		{
			// определение координат якоря
			switch (anchor)
			{
				// The current position is kept, so only the offset moves the object.
				case AnchorType.None:

					break;

				// Each screen anchor puts the object's centre half its bounds inward from the
				// matching screen point. For example, a width of 2 at TopRight gives x = right
				// edge - 1.
				case AnchorType.BottomLeft:
				{
					Vector3 position = WorkCamera.ScreenToWorldPoint(Vector3.zero);
					resultPosition.x = position.x + 0.5f * componentRenderer.bounds.size.x;
					resultPosition.y = position.y + 0.5f * componentRenderer.bounds.size.y;
				}
					break;

				case AnchorType.BottomMidle:
				{
					Vector3 position = WorkCamera.ScreenToWorldPoint(0.5f * Screen.width * Vector3.right);
					resultPosition.x = position.x;
					resultPosition.y = position.y + 0.5f * componentRenderer.bounds.size.y;
				}
					break;

				case AnchorType.BottomRight:
				{
					Vector3 position = WorkCamera.ScreenToWorldPoint(Screen.width * Vector3.right);
					resultPosition.x = position.x - 0.5f * componentRenderer.bounds.size.x;
					resultPosition.y = position.y + 0.5f * componentRenderer.bounds.size.y;
				}
					break;

				case AnchorType.TopLeft:
				{
					Vector3 position = WorkCamera.ScreenToWorldPoint(Screen.height * Vector3.up);
					resultPosition.x = position.x + 0.5f * componentRenderer.bounds.size.x;
					resultPosition.y = position.y - 0.5f * componentRenderer.bounds.size.y;
				}
					break;

				case AnchorType.TopMidle:
				{
					Vector3 position = WorkCamera.ScreenToWorldPoint(
						new Vector3(0.5f * Screen.width, Screen.height, 0.0f));
					resultPosition.x = position.x;
					resultPosition.y = position.y - 0.5f * componentRenderer.bounds.size.y;
				}
					break;

				case AnchorType.TopRight:
				{
					Vector3 position = WorkCamera.ScreenToWorldPoint(
						new Vector3(Screen.width, Screen.height, 0.0f));
					resultPosition.x = position.x - 0.5f * componentRenderer.bounds.size.x;
					resultPosition.y = position.y - 0.5f * componentRenderer.bounds.size.y;
				}
					break;

				case AnchorType.Center:
				{
					Vector3 position = WorkCamera.ScreenToWorldPoint(
						new Vector3(0.5f * Screen.width, 0.5f * Screen.height, 0.0f));
					resultPosition.x = position.x;
					resultPosition.y = position.y;
				}
					break;

				case AnchorType.LeftMidle:
				{
					Vector3 position = WorkCamera.ScreenToWorldPoint(0.5f * Screen.height * Vector3.up);
					resultPosition.x = position.x + 0.5f * componentRenderer.bounds.size.x;
					resultPosition.y = position.y;
				}
					break;

				case AnchorType.RightMidle:
				{
					Vector3 position = WorkCamera.ScreenToWorldPoint(
						new Vector3(Screen.width, 0.5f * Screen.height, 0.0f));
					resultPosition.x = position.x - 0.5f * componentRenderer.bounds.size.x;
					resultPosition.y = position.y;
				}
					break;

				case AnchorType.RelativeLeft:
				{
					// With no relative renderer, the position stays unchanged.
					if (relativeWidget && relativeComponentRenderer)
					{
						// The centres are half the sum of both widths apart, so the edges touch.
						// For example, relative x=0, width 2, own width 1 gives x=1.5, and the
						// left edge lands on the relative widget's right edge at 1.0.
						resultPosition.x
							= relativeWidgetPosition.x + 0.5f *
								(relativeComponentRenderer.bounds.size.x
									+ componentRenderer.bounds.size.x);
						resultPosition.y = relativeWidgetPosition.y;
					}
				}
					break;

				case AnchorType.RelativeRight:
				{
					if (relativeWidget && relativeComponentRenderer)
					{
						resultPosition.x
							= relativeWidgetPosition.x - 0.5f *
								(relativeComponentRenderer.bounds.size.x
									+ componentRenderer.bounds.size.x);
						resultPosition.y = relativeWidgetPosition.y;
					}
				}
					break;

				case AnchorType.RelativeBottom:
				{
					if (relativeWidget && relativeComponentRenderer)
					{
						resultPosition.x = relativeWidgetPosition.x;
						resultPosition.y
							= relativeWidgetPosition.y - 0.5f *
								(relativeComponentRenderer.bounds.size.y
									+ componentRenderer.bounds.size.y);
					}
				}
					break;

				case AnchorType.RelativeTop:
				{
					if (relativeWidget && relativeComponentRenderer)
					{
						resultPosition.x = relativeWidgetPosition.x;
						resultPosition.y
							= relativeWidgetPosition.y + 0.5f *
								(relativeComponentRenderer.bounds.size.y
									+ componentRenderer.bounds.size.y);
					}
				}
					break;
			}
		}

		transform.position = resultPosition;

		// The offset is added in local space after the world position is set, so it is measured
		// along the parent's axes.
		transform.localPosition = transform.localPosition + localOffset;

		if (applyScaleCoef)
		{
			// The aspect is looked up again here without the wide-aspect override, and the
			// fallback depends only on the keys of scaleCoef.
			aspect = MgCommonUtils.GetAspectRatio(WorkCamera);
			if (!scaleCoef.ContainsKey(aspect))
			{
				aspect = MageAppAspectRatio.AspectOthers;
			}
			Vector3 localScaleCoef = scaleCoef[aspect];

			// This multiplies the existing scale component by component. For example, (2,2,1)
			// scaled by (0.5,1,1) gives (1,2,1), so each extra run compounds the scaling.
			transform.localScale = Vector3.Scale(transform.localScale, localScaleCoef);
		}



		__isResize = true;
	}

	public void ResizeWidget()
	{
		if (__isResize)
		{
			return;
		}
		_ResizeWidget();
	}

	// Use this for initialization
	void Start()
	{
		// The delay lets the camera settle before layout. This path calls _ResizeWidget directly
		// and does not check __isResize.
		StartCoroutine(MgCoroutineHelper.WaitThenCallback(waitFrameToResize, _ResizeWidget));
	}
}
