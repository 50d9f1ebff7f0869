/*
 * Provides the starting space, which draws nothing. Reverse movement halts here with STOP, forward
 * passes count as a normal DECREMENT step, and landing ends the turn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;

namespace AvatarParty.BoardSpace
{
    public class WorldMapSpaceStart : WorldMapBoardSpace
    {
        public WorldMapSpaceStart(WorldMapLayer layer, Point gridPt)
            : base(layer, gridPt)
        {
        }

        public override BoardSpaceAction onWalkOver(Boolean isReverse)
        {
            // Stopping reverse moves here keeps backward movement from running past the start.
            if (isReverse)
            {
                return BoardSpaceAction.STOP;
            }
            else
            {
                return BoardSpaceAction.DECREMENT;
            }
        }

        public override void onLand()
        {
            BoardRenderer.endTurn();
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
        }
    }
}
