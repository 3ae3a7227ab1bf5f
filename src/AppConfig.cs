/*
 * Holds compile-time constants shared across the app: the target platform, name prefixes and
 * suffixes, float wait times, integer frame counts for async waits, and an image file extension.
 * Because they are const, referencing code gets the values inlined at compile time and must be
 * rebuilt after a change.
 */
using UnityEngine;

// Application configuration
public static class AppConfig {
    // constants
    public const RuntimePlatform activePlatform = RuntimePlatform.Android; // platform for building
    public const string prefixCustomUrlApp = "mg";
    public const string sufixToPortrait = "_P";
    public const string sufixToUniAssets = "_uni";
    public const string prefixAutoObject = "_auto_";
    public const string prefixFVTAutoObject = "_fvtAuto_";
    public const string nameUIContainer = "UIContainer";
    public const float timeWaitQuantium = 0.05f;
    public const float timeWaitFinishing = 0.2f;
    public const float timeWaitUnload = 0.25f;
    public const float timeWaitFrame = 0.12f;
    public const int frameWaitAsync = 3;
    public const int fvtFrameWaitAsync = 5;
    public const string imageFileExt = ".png";
}
