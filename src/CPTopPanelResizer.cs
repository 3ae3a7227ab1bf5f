/*
 * Moves and stretches a top panel once, in Awake, to fit the screen aspect reported by AppState.
 * GetBaseCamSize fills baseUICamSize from the work camera. For aspects in aspectPosCorrect, the
 * panel's y is lowered by the gap between the base UI size and that camera size. For 16:9 and
 * 16:10 only, localScale.x is then multiplied by a fixed factor.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class CPTopPanelResizer : MonoBehaviour
{
    public Camera workCamera;

    public MageAppAspectRatio[] aspectPosCorrect;

    /// <summary>
    /// Holds the base UI size only until GetBaseCamSize replaces it with the value measured from
    /// the camera.
    /// </summary>
    float baseUICamSize = MgCommonUtils.baseOrtographicSizeToUI;

    void GetBaseCamSize()
    {
        if (workCamera == null)
        {
            workCamera = Camera.main;
        }

        baseUICamSize = MgCommonUtils.CalcCamSizeToUIView(workCamera);
    }

    void Awake()
    {
        var pos = transform.localPosition;
        var aspect = GlobalSingletonBehaviourStd<AppState>.Instance.Aspect;

        GetBaseCamSize();

        // If the inspector array is empty or null, three aspects get the y shift by default.
        if (aspectPosCorrect == null || aspectPosCorrect.Length < 1)
        {
            aspectPosCorrect = new MageAppAspectRatio[3];
            aspectPosCorrect[0] = MageAppAspectRatio.Aspect3by2;
            aspectPosCorrect[1] = MageAppAspectRatio.Aspect16by10;
            aspectPosCorrect[2] = MageAppAspectRatio.Aspect16by9;
        }

        for (int i = 0; i < aspectPosCorrect.Length; i++)
        {
            if (aspect == aspectPosCorrect[i])
            {
                // For example, base size 5 and camera size 4.5 move the panel down by 0.5. A
                // camera size larger than base moves it up.
                transform.localPosition = new Vector3(pos.x, pos.y - (MgCommonUtils.baseOrtographicSizeToUI - baseUICamSize), pos.z);
                break;
            }
        }

        float scaleCorect = 1f;

        if (aspect == MageAppAspectRatio.Aspect16by9)
        {
            scaleCorect = 1.1851852f;
        }
        else if (aspect == MageAppAspectRatio.Aspect16by10)
        {
            scaleCorect = 1.0666667f;
        }

        // Other aspects keep their scale unchanged.
        if (Mathf.Approximately(scaleCorect, 1f)) { return; }

        // pos is reused to hold the scale, and only x is multiplied: x 2 becomes about 2.37 at
        // 16:9.
        pos = transform.localScale;
        pos.x = scaleCorect * pos.x;
        transform.localScale = pos;
    }
}
