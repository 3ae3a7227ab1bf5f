using UnityEngine;

// An item of the cross-promotion list: the icon (this object's renderer) and the label (a TextMesh below) of one app.
public class CPAppItemInfo : MonoBehaviour
{
    CP31AppInfo _app;

    public string uriInStore
    {
        get { return _app != null ? _app.uriInStore : string.Empty; }
    }

    // < 0: no app at this index or no text for the current language
    public int UpdateItemInfo(int index)
    {
        var cp = GlobalSingletonBehaviourStd<CPStateController>.Instance;
        var apps = cp.appDataHolder.Apps;
        if (index < 0 || index >= apps.Count)
        {
            return -1;
        }
        _app = apps[index];

        var icon = GetComponent<Renderer>();
        if (icon != null)
        {
            icon.material.mainTexture = cp.SmartLoadImage(_app.shortBundleId);
        }
        var label = GetComponentInChildren<TextMesh>();
        if (label != null)
        {
            label.text = _app.langInfo.iconLabel;
        }
        return _app.langInfo.parsedCode == 0 ? -1 : 0;
    }
}
