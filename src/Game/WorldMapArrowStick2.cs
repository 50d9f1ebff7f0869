/*
 * Arrow post that starts at 1.5π and turns anticlockwise, so its colour index is 3 and its swing
 * blends toward index 2 while rotating to π.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Misc;

namespace AvatarParty.Game
{
    public class WorldMapArrowStick2 : WorldMapArrowStick
    {
        public WorldMapArrowStick2(WorldMapLayer layer, int X, int Y)
            : base(layer, X, Y, (float)(Math.PI * 1.5), true)
        {
        }

        public override WorldMapObjectType getObjectType()
        {
            return WorldMapObjectType.ARROWSTICK2;
        }
    }
}
