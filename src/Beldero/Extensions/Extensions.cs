// Imported by SpriteGUIWidget and TextWithFields; nothing of it is used in them.
namespace Beldero.Extensions
{
}
