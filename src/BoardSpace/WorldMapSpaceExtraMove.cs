/*
 * Runs a space that moves the player a fixed, signed number of steps after they land on it. onLand
 * plays a sound and starts a 45-frame countdown. Update calls BoardRenderer.startMove(moveAmt)
 * once when the countdown reaches zero. Draw picks a forward or back sprite and colour from the
 * sign, pulses the tint during the countdown, and prints the step count.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Misc;
using AvatarParty.Audio;

namespace AvatarParty.BoardSpace
{
    public class WorldMapSpaceExtraMove : WorldMapBoardSpace
    {
        /// <summary>
        /// The sign sets the direction: positive moves forward and negative moves back.
        /// </summary>
        private int moveAmt;
        /// <summary>
        /// Stores the absolute value, because the sprite and colour already show the direction.
        /// </summary>
        private String moveAmtString;

        private int waitFrame;

        public WorldMapSpaceExtraMove(WorldMapLayer layer, Point gridPt, int moveAmount)
            : base(layer, gridPt)
        {
            moveAmt = moveAmount;
            moveAmtString = Math.Abs(moveAmount).ToString();

            waitFrame = 0;
        }

        public override BoardSpaceAction onWalkOver(Boolean isReverse)
        {
            return BoardSpaceAction.DECREMENT;
        }

        public override void onLand()
        {
            MusicHandler.playSoundEffect("spacemover");
            // Non-zero waitFrame both delays the move and drives the pulse in Draw.
            waitFrame = 45;
        }

        public override void Update(GameTime gameTime)
        {
            if (waitFrame > 0)
            {
                waitFrame--;
                // The move fires once, on the update that brings the counter to exactly zero.
                if (waitFrame == 0)
                {
                    BoardRenderer.startMove(moveAmt);
                }
            }
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            Texture2D tex;
            Color _col;
            if (moveAmt > 0)
            {
                tex = WorldSpriteHashtable.GetSprite("spaces/moveforward");
                _col = new Color(10, 10, 200);
            }
            else
            {
                tex = WorldSpriteHashtable.GetSprite("spaces/moveback");
                _col = new Color(200, 10, 10);
            }

            Color col = Color.White;
            if (waitFrame > 0)
            {
                // Computes perc = sin(waitFrame·π/45)·0.5, which rises from 0 at frame 45 to about
                // 0.5 near frame 22 and falls back toward 0. The tint therefore peaks halfway
                // through the wait.
                float perc = (float)(Math.Sin(waitFrame * (float)Math.PI / 45f) * 0.5);
                col = StaticUtilities.colourInterpolation(col, _col, perc);
            }

            sb.Draw(tex, drawBounds, col);

            // The count is drawn at a fixed offset of (65, 40) inside the space, in the direction
            // colour.
            sb.DrawString(FontHandler.numberSpaceFont, moveAmtString, new Vector2(drawBounds.X + 65, drawBounds.Y + 40), _col);
        }
    }
}
