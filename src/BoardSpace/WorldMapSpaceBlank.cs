/*
 * Provides a board space that draws nothing. Moves pass over it with NOTHING, and landing on it
 * simply ends the turn through BoardRenderer.endTurn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;

namespace AvatarParty.BoardSpace
{
    public class WorldMapSpaceBlank : WorldMapBoardSpace
    {
        public WorldMapSpaceBlank(WorldMapLayer layer, Point gridPt)
            : base(layer, gridPt)
        {
        }

        public override BoardSpaceAction onWalkOver(Boolean isReverse)
        {
            return BoardSpaceAction.NOTHING;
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
