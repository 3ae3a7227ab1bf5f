/*
 * Serializable fading directions: In and Out, each with a Continued variant.
 */
namespace Mage.Effects {
    [System.Serializable]
    public enum MageAppFadingMode {
        In,
        InContinued,
        Out,
        OutContinued
    }
}
