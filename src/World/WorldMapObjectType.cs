/*
 * Names seven kinds of world map object, with OBJECT as the default value.
 */
namespace AvatarParty.World
{
    public enum WorldMapObjectType
    {
        OBJECT,
        PLAYER,
        BOOMGATE,
        ARROWSTICK,
        ARROWSTICK1,
        ARROWSTICK2,
        ARROWSTICK3
    }
}
