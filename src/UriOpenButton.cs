/*
 * Opens a platform-specific address, using defaultUri for platforms without an entry of their own.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Вызов предустановленной ссылки 
/// </summary>
[DisallowMultipleComponent]
public class UriOpenButton : BaseOpenUrlButton
{
    [SerializeField]
    [InspectorHidePrimary]
    Dictionary<RuntimePlatform, string> _uri;

    [InspectorCategory("Action")]
    [InspectorOrder(1)]
    [InspectorMargin(12)]
    public string defaultUri;

    [InspectorCategory("Action")]
    [InspectorOrder(2)]
    [ShowInInspector]
    public Dictionary<RuntimePlatform, string> uri
    {
        get
        {
            if (_uri == null)
            {
                _uri = new Dictionary<RuntimePlatform, string>();
            }
            
            // An empty map is replaced by iPhone and Android entries holding defaultUri as it is
            // at this read. Later changes to defaultUri do not reach those entries.
            if (_uri.Count < 1)
            {
                _uri = new Dictionary<RuntimePlatform, string>() {
                    { RuntimePlatform.IPhonePlayer, defaultUri },
                    { RuntimePlatform.Android, defaultUri }
                };
            }

            return _uri;
        }
        private set
        {
            _uri = value;
        }
    }

    public override string GetUri()
    {
        // Looks up the running platform and passes defaultUri as the fallback.
        return uri.SafeGet(Application.platform, defaultUri);
    }
}
