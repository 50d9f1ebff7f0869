/*
 * Runs a space that grants a bonus roll. Landing shows a short dialog, and once it closes a single
 * die is rolled. Its total is passed to BoardRenderer.startMove as a forward move, and the space
 * returns to IDLE.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Game;
using AvatarParty.Network;

namespace AvatarParty.BoardSpace
{
    public class WorldMapSpaceNewDice : WorldMapBoardSpace
    {
        private enum State
        {
            IDLE,
            DIALOG,
            ROLLING
        }

        private State currentState;

        public WorldMapSpaceNewDice(WorldMapLayer layer, Point gridPt)
            : base(layer, gridPt)
        {
            currentState = State.IDLE;
        }

        public override BoardSpaceAction onWalkOver(Boolean isReverse)
        {
            // Passing over counts as an ordinary step, as on normal spaces.
            return BoardSpaceAction.DECREMENT;
        }

        public override void onLand()
        {
            currentState = State.DIALOG;

            UIDialogBox.reset();
            UIDialogBox.addString("Lucky you! You get to roll another dice.");
        }

        public override void Update(GameTime gameTime)
        {
            switch (currentState)
            {
                case State.DIALOG:
                    if (UIDialogBox.isDone())
                    {
                        currentState = State.ROLLING;

                        DiceRoll.clearDice();
                        DiceRoll.addDice(NetworkMessageID.DICE_NEW);
                    }
                    break;

                case State.ROLLING:
                    if (DiceRoll.isDone())
                    {
                        currentState = State.IDLE;

                        // The total of the one die added above. A positive count moves forward, as
                        // in the sign rule of the other move spaces.
                        BoardRenderer.startMove(DiceRoll.getDiceTotal());
                    }
                    break;
            }
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("spaces/newdice"), drawBounds, Color.White);
        }
    }
}
