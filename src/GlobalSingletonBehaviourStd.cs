using UnityEngine;

/// <summary>
/// Базовый класс для работы с однотиповыми, глобальными объектами, поставляющими данные, которые могут быть сериализованы.
/// </summary>
/// <typeparam name="T"> Тип компонента</typeparam>
public class GlobalSingletonBehaviourStd<T> : MonoBehaviour where T : GlobalSingletonBehaviourStd<T>
{
    protected static T _instance;
    protected static HideFlags _objectHideFlags;
    protected static bool _destroyed = false;

    [System.NonSerialized]
    private bool _awaken = false;

    public static T Instance
    {
        get { return _instance || _destroyed ? _instance : Load(); }
        set
        {
            _instance = value;
        }
    }

    /// <summary> Запуск объекта. Но объект может быть запущен и без этого. </summary>
    /// <remarks> Если объект был еще не создан, то Лоадер срабатывает только здесь и получим False </remarks>
    public static bool Run(bool forceActivateObject = false)
    {
        T instance = Instance;
        if (forceActivateObject && !instance.gameObject.activeSelf)
            instance.gameObject.SetActive(true);
        return instance != null;
    }

    /// <summary> Отмена объекта. Объект возможно не уничтожится, а просто компонент. </summary>
    /// <remarks> Последствия этого события не сохраняется, например, объект Instance может появиться снова </remarks>
    public static void Release(bool justComponent = false)
    {
        if (_instance != null && !_destroyed)
        {
            if (justComponent)
                Destroy(_instance);
            else
                Destroy(_instance.gameObject);
        }
    }

    private static T Load()
    {
        T instance = FindObjectOfType<T>();
        if (instance == null)
        {
            GameObject container = new GameObject(AppConfig.prefixAutoObject + typeof(T).Name);
            instance = container.AddComponent<T>();
            if (_objectHideFlags != HideFlags.None)
                container.hideFlags = _objectHideFlags;
        }
        instance.Awake();

        return instance;
    }

    protected virtual void DoAwake()
    {
    }

    private void Awake()
    {
        if (_awaken)
            return;
        _awaken = true;

        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }


        _instance = (T)this;

        DontDestroyOnLoad(gameObject);

        DoAwake();
    }

    protected virtual void DoDestroy()
    {
    }

    private void OnDestroy()
    {
        if (_destroyed)
            return;
        
        if (_instance == this)
        {
            _destroyed = true;
            DoDestroy();
            _instance = null;
            _destroyed = false;
        }
    }
}
