/*
 * Runs the finish space, which always stops movement with STOP. On landing it prepares the turn
 * summary for the end of the game. After a 40-frame countdown in Update it tells BoardRenderer
 * that the game is finished.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using AvatarParty.World;
using AvatarParty.Misc;

namespace AvatarParty.BoardSpace
{
    public class WorldMapSpaceFinish : WorldMapBoardSpace
    {
        private int waitFrame;

        public WorldMapSpaceFinish(WorldMapLayer layer, Point gridPt)
            : base(layer, gridPt)
        {
            waitFrame = 0;
        }

        public override BoardSpaceAction onWalkOver(Boolean isReverse)
        {
            return BoardSpaceAction.STOP;
        }

        public override void onLand()
        {
            // The summary is switched to end-game mode before the game is flagged as finished, 40
            // frames later.
            Game.TurnSummary.setForEndGame();
            waitFrame = 40;
        }

        public override void Update(GameTime gameTime)
        {
            if (waitFrame > 0)
            {
                waitFrame--;
                // Fires once, on the update that brings the counter to zero.
                if (waitFrame == 0)
                {
                    BoardRenderer.setGameFinished();
                }
            }
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
        }
    }
}
