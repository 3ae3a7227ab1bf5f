/*
 * Lets the inspector set a uri string for each runtime platform plus a default, and GetUri passes
 * the running platform and defaultUri to SafeGet on that dictionary.
 */
using System;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

public class UriLabel : MonoBehaviour
{
    [ShowInInspector]
    [InspectorHeader("Список uri для платформ")]
    [InspectorMargin(16)]
    public UriLabelSettings uriSettings;


    [Serializable]
    public class UriLabelSettings : BaseObject
    {
        [InspectorMargin(12)]
        [InspectorOrder(1)]
        public string defaultUri;

        [SerializeField]
        [InspectorHidePrimary]
        private Dictionary<RuntimePlatform, string> _uri;
        
        [ShowInInspector]
        [InspectorOrder(2)]
        public Dictionary<RuntimePlatform, string> uri
        {
            get
            {
                if (_uri == null)
                {
                    _uri = new Dictionary<RuntimePlatform, string>();
                }

                // A missing or empty dictionary is replaced with entries for iPhone and Android
                // set to defaultUri; those entries keep the value defaultUri had at that moment,
                // so a later change to defaultUri does not reach them.
                if (_uri.Count < 1)
                {
                    _uri = new Dictionary<RuntimePlatform, string>
                    {
                        {RuntimePlatform.IPhonePlayer, defaultUri},
                        {RuntimePlatform.Android, defaultUri}
                    };
                }

                return _uri;
            }
            private set { _uri = value; }
        }
    }

    public string GetUri()
    {
        return uriSettings.uri.SafeGet(Application.platform, uriSettings.defaultUri);
    }
}
