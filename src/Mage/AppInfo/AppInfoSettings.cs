using System;

namespace Mage.AppInfo
{
    /// <summary>
    /// Сведения о приложении: редакция, идентификаторы, ссылки на магазин.
    /// </summary>
    [Serializable]
    public class AppInfoSettings
    {
        /// <summary>Текущая редакция приложения (может смениться на Full во время работы)</summary>
        public MageAppType ActiveAppType = MageAppType.Lite;

        /// <summary>Идентификатор приложения в магазине</summary>
        public string AppId = string.Empty;

        /// <summary>Идентификатор полной версии в магазине</summary>
        public string FullVersionAppId = string.Empty;

        /// <summary>Ссылка на страницу приложения в магазине, {0} - идентификатор</summary>
        public string UriInStoreFormat = "market://details?id={0}";

        public string ActiveAppTypeStr
        {
            get { return Enum.GetName(typeof(MageAppType), ActiveAppType); }
        }

        /// <summary>Ссылка на страницу приложения в магазине</summary>
        public string GetUriInStore(string appId)
        {
            return string.Format(UriInStoreFormat, appId);
        }

        /// <summary>Ссылка на полную версию в магазине</summary>
        public string GetFullVersionUri()
        {
            return GetUriInStore(FullVersionAppId);
        }

        /// <summary>Локальный адрес полной версии на устройстве</summary>
        public string GetFullVersionAppUrl()
        {
            return MgCommonUtils.GetAppLocalUri(FullVersionAppId);
        }
    }
}
