// Imported by SpriteGUIWidget; nothing of it is used there.
namespace Beldero.Assets.Extensions
{
}
