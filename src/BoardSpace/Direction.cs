/*
 * Names five directions, with NONE as the enum's default zero value.
 */
namespace AvatarParty.BoardSpace
{
    public enum Direction
    {
        NONE,
        LEFT,
        RIGHT,
        UP,
        DOWN
    };
}
