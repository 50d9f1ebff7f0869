/*
 * Runs a board space where a forward-moving player stops to meet a boom-gate character. After the
 * dialog, one die is rolled: a 5 or 6 raises the gate and sends the player DOWN the shortcut, and
 * any other value sends them LEFT. Update drives the state machine every frame. forwardDirection
 * is always set before resumeMove is called, and the gate object is found on the world map by
 * type. After a successful roll the space keeps counting frames after movement resumes, then
 * lowers the gate and restores LEFT as the default direction.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using Microsoft.Xna.Framework;
using AvatarParty.Game;
using AvatarParty.Network;

namespace AvatarParty.BoardSpace
{
    public class WorldMapSpaceDesertBoomgate : WorldMapBoardSpace
    {
        /// <summary>
        /// Phases in rough order; the two dialog phases are alternative outcomes of ROLLING.
        /// </summary>
        private enum State
        {
            IDLE,
            WAIT_FOR_DIALOG,
            DIALOG,
            ROLLING,
            DIALOG_RIGHT,
            DIALOG_WRONG,
            WAIT_FOR_GATE,
            LET_THROUGH
        }

        private State currentState;

        private int frame;

        public WorldMapSpaceDesertBoomgate(WorldMapLayer layer, Point gridPt)
            : base(layer, gridPt)
        {
            currentState = State.IDLE;
            frame = 0;
        }

        public override BoardSpaceAction onWalkOver(Boolean isReverse)
        {
            if (isReverse)
            {
                return BoardSpaceAction.NOTHING;
            }

            return BoardSpaceAction.SILENT_STOP;
        }

        public override void onLand()
        {
            frame = 0;
            currentState = State.WAIT_FOR_DIALOG;
        }

        public override void Update(GameTime gameTime)
        {
            switch (currentState)
            {
                case State.WAIT_FOR_DIALOG:
                    frame++;
                    if (frame >= 40)
                    {
                        currentState = State.DIALOG;

                        // Turns the avatar to face down toward the gate before the greeting
                        // appears.
                        BoardRenderer.setAvatarForDirection(Direction.DOWN, false);

                        Game.UIDialogBox.reset();
                        Game.UIDialogBox.addString("Greetings! I am Boomer the Desert Boom Gate!");
                        Game.UIDialogBox.addString("Roll a 5 or 6, and I will let you use a shortcut!");
                    }
                    break;

                case State.DIALOG:
                    if (Game.UIDialogBox.isDone())
                    {
                        Game.DiceRoll.clearDice();
                        Game.DiceRoll.addDice(NetworkMessageID.DICE_BOOMGATE);

                        currentState = State.ROLLING;
                    }
                    break;

                case State.ROLLING:
                    if (Game.DiceRoll.isDone())
                    {
                        // Only the first die's face is checked, so a roll of 5 or 6 is required
                        // rather than a total.
                        int value = Game.DiceRoll.getSingleDiceValue(0);
                        // Clears the greeting so that the dialog shows only the result line.
                        Game.UIDialogBox.reset();
                        if (value == 5 || value == 6)
                        {
                            currentState = State.DIALOG_RIGHT;
                            Game.UIDialogBox.addString("OK, up I go!");
                        }
                        else
                        {
                            currentState = State.DIALOG_WRONG;
                            Game.UIDialogBox.addString("Too bad. See you around!");
                        }
                    }
                    break;

                case State.DIALOG_WRONG:
                    if (Game.UIDialogBox.isDone())
                    {
                        currentState = State.IDLE;
                        // LEFT is set before resumeMove, so a failed roll continues along the
                        // normal route.
                        this.forwardDirection = Direction.LEFT;
                        BoardRenderer.resumeMove();
                    }
                    break;

                case State.DIALOG_RIGHT:
                    if (Game.UIDialogBox.isDone())
                    {
                        currentState = State.WAIT_FOR_GATE;
                        // DOWN points the player at the shortcut. Movement is held until the gate
                        // has had time to rise.
                        this.forwardDirection = Direction.DOWN;
                        frame = 0;

                        // The cast assumes that the last BOOMGATE object on the map is a
                        // WorldMapBoomgate.
                        WorldMapBoomgate gate = (WorldMapBoomgate)getLayer().getWorldMap().getLastObjectOfType(WorldMapObjectType.BOOMGATE);
                        gate.startRaising();
                    }
                    break;

                case State.WAIT_FOR_GATE:
                    frame++;
                    // Using ">" means 71 updates pass before the player is released.
                    if (frame > 70)
                    {
                        BoardRenderer.resumeMove();
                        frame = 0;
                        currentState = State.LET_THROUGH;
                    }
                    break;

                case State.LET_THROUGH:
                    // This phase keeps running after the player has resumed, giving them 71 more
                    // frames to pass before the gate drops.
                    frame++;
                    if (frame > 70)
                    {
                        // Restores the default route so that the next landing starts from LEFT
                        // whatever the last roll was.
                        this.forwardDirection = Direction.LEFT;

                        WorldMapBoomgate gate = (WorldMapBoomgate)getLayer().getWorldMap().getLastObjectOfType(WorldMapObjectType.BOOMGATE);
                        gate.startLowering();

                        currentState = State.IDLE;
                    }
                    break;
            }
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
        }
    }
}
