/*
 * Holds an AppSettings asset for the scene, and on Awake falls back to AppSettings.Instance when
 * the inspector field is empty.
 */
using UnityEngine;
using FullInspector;

public class AppSetingsHolder : BaseBehavior<FullSerializerSerializer>
{
    [InspectorTooltip("Ассет для настройки параметров приложения")]
    public AppSettings appSettings;

    protected override void Awake()
    {
        base.Awake();
        if (appSettings == null)
            appSettings = AppSettings.Instance;
    }
}
