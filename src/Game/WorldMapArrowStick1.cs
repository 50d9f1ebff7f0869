/*
 * Arrow post with a base angle of 0 that turns clockwise, so its colour index is 0 and its swing
 * blends toward index 1; it reports its own object type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Misc;

namespace AvatarParty.Game
{
    public class WorldMapArrowStick1 : WorldMapArrowStick
    {
        public WorldMapArrowStick1(WorldMapLayer layer, int X, int Y) : base(layer, X, Y, 0, false)
        {
        }

        public override WorldMapObjectType getObjectType()
        {
            return WorldMapObjectType.ARROWSTICK1;
        }
    }
}
