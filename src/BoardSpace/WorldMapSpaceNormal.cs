/*
 * Provides the ordinary board space. Passing over it returns DECREMENT, landing on it ends the
 * turn, and it draws the plain blank sprite.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;

namespace AvatarParty.BoardSpace
{
    public class WorldMapSpaceNormal : WorldMapBoardSpace
    {
        public WorldMapSpaceNormal(WorldMapLayer layer, Point gridPt)
            : base(layer, gridPt)
        {
        }

        public override BoardSpaceAction onWalkOver(Boolean isReverse)
        {
            return BoardSpaceAction.DECREMENT;
        }

        /// <summary>
        /// No effect on landing; control goes straight back through BoardRenderer.endTurn.
        /// </summary>
        public override void onLand()
        {
            BoardRenderer.endTurn();
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("spaces/blank"), drawBounds, Color.White);
        }
    }
}
