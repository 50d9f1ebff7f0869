/*
 * Runs a space that, on landing, shows a dialog and then rolls two dice to decide a move. The
 * first die gives the number of steps and the second die's parity gives the direction. Unlike the
 * arrow and gate spaces, onLand opens the dialog at once with no wait. Update moves from DIALOG to
 * ROLLING to IDLE and hands the signed result to BoardRenderer.startMove.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Game;
using AvatarParty.Network;

namespace AvatarParty.BoardSpace
{
    public class WorldMapSpaceMysteryDice : WorldMapBoardSpace
    {
        private enum State
        {
            IDLE,
            DIALOG,
            ROLLING
        }

        private State currentState;

        public WorldMapSpaceMysteryDice(WorldMapLayer layer, Point gridPt)
            : base(layer, gridPt)
        {
            currentState = State.IDLE;
        }

        public override BoardSpaceAction onWalkOver(Boolean isReverse)
        {
            return BoardSpaceAction.DECREMENT;
        }

        public override void onLand()
        {
            // The dialog is filled here, so Update only has to wait for it to close.
            currentState = State.DIALOG;

            UIDialogBox.reset();
            UIDialogBox.addString("You must now roll two dice. This will determine whether\nyou go forwards or backwards.");
        }

        public override void Update(GameTime gameTime)
        {
            switch (currentState)
            {
                case State.DIALOG:
                    if (UIDialogBox.isDone())
                    {
                        currentState = State.ROLLING;

                        // Die 0 (DICE_MYST_NUM) is the step count and die 1 (DICE_MYST_DIR) is the
                        // direction, in the order they are added.
                        DiceRoll.clearDice();
                        DiceRoll.addDice(NetworkMessageID.DICE_MYST_NUM);
                        DiceRoll.addDice(NetworkMessageID.DICE_MYST_DIR);
                    }
                    break;

                case State.ROLLING:
                    if (DiceRoll.isDone())
                    {
                        currentState = State.IDLE;

                        int moveAmt = DiceRoll.getSingleDiceValue(0);

                        // An odd direction die makes the move negative. For example, dice 4 and 3
                        // give -4, while 4 and 6 give +4.
                        if ((DiceRoll.getSingleDiceValue(1) % 2) == 1)
                        {
                            moveAmt *= -1;
                        }

                        BoardRenderer.startMove(moveAmt);
                    }
                    break;
            }
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("spaces/mysterydice"), drawBounds, Color.White);
        }
    }
}
