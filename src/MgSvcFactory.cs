using System;

/// <summary>
/// Фабрика сервисов: регистрация класса реализации и общий экземпляр сервиса.
/// </summary>
/// <typeparam name="TSvc">Интерфейс сервиса</typeparam>
public static class MgSvcFactory<TSvc> where TSvc : class
{
    private static Func<TSvc> _creator;
    private static TSvc _instance;

    /// <summary>Регистрация класса реализации. Экземпляр создаётся при первом обращении к Instance.</summary>
    public static void RegisterClass<TImpl>() where TImpl : TSvc, new()
    {
        _creator = () => new TImpl();
        _instance = null;
    }

    /// <summary>Экземпляр зарегистрированного сервиса (null, если класс не зарегистрирован)</summary>
    public static TSvc Instance
    {
        get
        {
            if (_instance == null && _creator != null)
                _instance = _creator();
            return _instance;
        }
    }
}
