using UnityEngine;

// The hot banner of the cross-promotion view: the first app of the current language, its banner image and its h1/h2 texts.
public class CPAppHotInfo : MonoBehaviour
{
    // < 0: no app or no text for the current language
    public int UpdateAppInfo()
    {
        var cp = GlobalSingletonBehaviourStd<CPStateController>.Instance;
        var apps = cp.appDataHolder.Apps;
        if (apps.Count == 0 || apps[0].langInfo.parsedCode == 0)
        {
            return -1;
        }
        var app = apps[0];

        var banner = GetComponent<Renderer>();
        if (banner != null)
        {
            banner.material.mainTexture = cp.SmartLoadImage(app.bannerIcon + CP31AppInfo.bannerSuffix);
        }
        SetText("h1", app.langInfo.bannerText.h1, app.langInfo.bannerText.h1Position);
        SetText("h2", app.langInfo.bannerText.h2, app.langInfo.bannerText.h2Position);
        return 0;
    }

    void SetText(string childName, string text, Vector3 position)
    {
        var child = gameObject.FindChild(childName);
        if (child == null)
        {
            return;
        }
        child.transform.localPosition = position;
        var label = child.GetComponent<TextMesh>();
        if (label != null)
        {
            label.text = text;
        }
    }
}
