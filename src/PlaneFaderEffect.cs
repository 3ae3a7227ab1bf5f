/// <summary>
/// Chooses fading at intro, at out, or both, numbered 0 to 2.
/// </summary>
[System.Serializable]
public enum PlaneFaderEffect {
    FadeIntro = 0,
    FadeOut = 1,
    FadeBoth = 2
}
