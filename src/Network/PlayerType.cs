/*
 * Names three kinds of player, with LOCAL as the enum's default value.
 */
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Network
{
    public enum PlayerType
    {
        LOCAL,
        REMOTE,
        CPU
    }
}
