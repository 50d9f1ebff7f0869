using Microsoft.Xna.Framework;

namespace AvatarParty.BoardSpace
{
    /// <summary>
    /// NO_SPACE is zero, so an unset BoardSpaceType means no space. Values follow declaration
    /// order, so inserting a member renumbers every later one.
    /// </summary>
    public enum BoardSpaceType
    {
        NO_SPACE,
        START,          // starting space (_S) for no turn order
        NORMAL,         // normal board spaces (_0)
        FINISH,         // starting space and ending space (_F)
        WARP,           // warp spaces (_W)
        NEW_DICE,       // new dice (_N)
        MYSTERY_DICE,   // mystery dice (_X)
        FORWARD_1,      // forward one (_D)
        FORWARD_2,      // forward two (_1)
        FORWARD_3,      // forward three (_2)
        FORWARD_4,
        FORWARD_5,
        FORWARD_6,
        FORWARD_7,
        BACK_1,
        BACK_2,
        BACK_3,
        BACK_4,
        BACK_5,
        BACK_6,
        BACK_7,
        DESERT_BOOMGATE,
        ARROW_STICK,
        ARROW_STICK_1,
        ARROW_STICK_2,
        ARROW_STICK_3,
    }
}
