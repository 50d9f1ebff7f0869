/*
 * Runs a board space that halts a forward-moving player, explains the arrow rule in a dialog,
 * rolls one die, and then either lets the move carry on or flips an arrow object on the map.
 * onLand only arms the state machine, and Update, called every frame, does the work: a 40-frame
 * pause, the dialog, the roll, an optional 60-frame change phase, then BoardRenderer.resumeMove.
 * The space's forwardDirection switches between the two directions given to the constructor,
 * following whatever the arrow object reports after it changes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Game;
using AvatarParty.Network;
using AvatarParty.Audio;

namespace AvatarParty.BoardSpace
{
    public class WorldMapSpaceArrowStick : WorldMapBoardSpace
    {
        /// <summary>
        /// Phases run in the order listed; IDLE means the space is not handling a landing.
        /// </summary>
        private enum State
        {
            IDLE,
            WAIT_FOR_DIALOG,
            DIALOG,
            ROLLING,
            CHANGING
        }

        private State currentState;

        /// <summary>
        /// original and other are the only two values this space ever assigns to forwardDirection.
        /// </summary>
        private Direction original;
        private Direction other;

        /// <summary>
        /// Used to find the matching arrow object on the world map when the arrow flips.
        /// </summary>
        private WorldMapObjectType objType;

        /// <summary>
        /// Frame counter shared by the pre-dialog wait and the change phase; each phase resets it
        /// before counting.
        /// </summary>
        private int frame;

        public WorldMapSpaceArrowStick(WorldMapLayer layer, Point gridPt, WorldMapObjectType arrowType, Direction originalDirection, Direction otherDirection)
            : base(layer, gridPt)
        {
            currentState = State.IDLE;
            frame = 0;

            this.original = originalDirection;
            this.other = otherDirection;
            this.objType = arrowType;
        }

        /// <summary>
        /// Forward movement stops here silently so that onLand can start the roll, while reverse
        /// movement passes over with NOTHING.
        /// </summary>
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
            // Resetting the counter on each landing makes every visit wait the full 40 frames
            // again.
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
                        
                        Game.UIDialogBox.reset();
                        Game.UIDialogBox.addString("If you roll a 3 or below, you will continue in the direction\nthe arrow is pointing.");
                        Game.UIDialogBox.addString("If you roll a 4 or above, the arrow will change direction.");
                    }
                    break;

                case State.DIALOG:
                    if (Game.UIDialogBox.isDone())
                    {
                        Game.DiceRoll.clearDice();
                        Game.DiceRoll.addDice(NetworkMessageID.DICE_ARROW);

                        currentState = State.ROLLING;
                    }
                    break;

                case State.ROLLING:
                    if (Game.DiceRoll.isDone())
                    {
                        // Uses the total of the single die added above. For example, a roll of 3
                        // resumes in the current forwardDirection, and a roll of 5 flips the
                        // arrow.
                        int value = Game.DiceRoll.getDiceTotal();
                        if (value <= 3)
                        {
                            BoardRenderer.resumeMove();
                            currentState = State.IDLE;
                        }
                        else
                        {
                            MusicHandler.playSoundEffect("spacemover");

                            frame = 0;
                            currentState = State.CHANGING;

                            // The cast assumes that the last map object of objType is a
                            // WorldMapArrowStick.
                            WorldMapArrowStick stick = (WorldMapArrowStick)getLayer().getWorldMap().getLastObjectOfType(objType);
                            // A true result means the arrow now points the other way, so
                            // forwardDirection follows it. A false result returns it to the
                            // original direction.
                            Boolean isOther = stick.changeArrow();
                            if (isOther)
                            {
                                forwardDirection = other;
                            }
                            else
                            {
                                forwardDirection = original;
                            }
                        }
                    }
                    break;

                case State.CHANGING:
                    frame++;
                    // The 60-frame pause covers the arrow change before movement resumes in the
                    // new forwardDirection.
                    if (frame >= 60)
                    {
                        frame = 0;

                        BoardRenderer.resumeMove();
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
