/*
 * Arrow post that starts at π/2 and turns clockwise, so its colour index is 1 and its swing blends
 * toward index 2 while rotating to π.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Misc;

namespace AvatarParty.Game
{
    public class WorldMapArrowStick3 : WorldMapArrowStick
    {
        public WorldMapArrowStick3(WorldMapLayer layer, int X, int Y)
            : base(layer, X, Y, (float)(Math.PI / 2.0), false)
        {
        }

        public override WorldMapObjectType getObjectType()
        {
            return WorldMapObjectType.ARROWSTICK3;
        }
    }
}
