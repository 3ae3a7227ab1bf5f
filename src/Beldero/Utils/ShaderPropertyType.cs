/*
 * Names five shader property kinds, Color through TexEnv, numbered from zero.
 */
namespace Beldero.Utils {
    public enum ShaderPropertyType {
        Color,
        Vector,
        Float,
        Range,
        TexEnv
    }
}
