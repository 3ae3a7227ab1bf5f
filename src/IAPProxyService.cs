/// <summary>
/// Прокси сервиса покупок (IAP). Магазин здесь не подключён: сервис создаётся, но покупку не выдаёт.
/// </summary>
public class IAPProxyService : GlobalSingletonBehaviourStd<IAPProxyService>
{
}
