using System;
using UnityEngine;
using FullInspector;
using Mage.Effects;

/// <summary>
/// Отображает UIView направленное на объяснения нежелания пользователя оставлять отзыв
/// </summary>
[DisallowMultipleComponent]
public class ReviewButton : BaseOpenUrlButton
{
    const string UrlRate = "http://kids.example/";

    public override string GetUri()
    {
        return String.Format(UrlRate, AppSettings.Instance.appInfo.AppId);
    }
}
