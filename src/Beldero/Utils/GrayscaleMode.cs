/*
 * Names five grayscale modes for callers to select; it holds no conversion logic.
 */
using UnityEngine;

namespace Beldero.Utils {
    public enum GrayscaleMode {
        Lightness,
        Luminosity,
        Average,
        Perceived,
        W3C
    }
}
