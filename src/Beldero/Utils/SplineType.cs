/*
 * Names four spline kinds, Linear through Hermite, numbered zero to three.
 */
namespace Beldero.Utils {
        public enum SplineType {
                Linear,
                Cubic,
                Catmull,
                Hermite
        }
}
