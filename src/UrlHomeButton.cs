/*
 * Opens the home address taken from the app's UI settings.
 */
using UnityEngine;

public class UrlHomeButton : BaseOpenUrlButton
{

    public override string GetUri()
    {
        return AppSettings.Instance.UI.UrlHome;
    }
}
