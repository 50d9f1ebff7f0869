using System;
using AvatarParty.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.Game;
using static AvatarParty.BoardSpace.BoardRenderer;

namespace AvatarParty.Game
{
    /// <summary>
    /// Runs COME_ONSCREEN, WAIT_INPUT, COME_OFFSCREEN, then DONE. Update only counts frames and
    /// Draw makes the change when the count reaches ANIMATION_LENGTH, so both must run every frame.
    /// </summary>
    public static class YourTurnDisplayBox
    {
        const int ANIMATION_LENGTH = 40;
        enum State { COME_ONSCREEN, WAIT_INPUT, COME_OFFSCREEN, DONE }

        static State currentState = State.DONE;
        static String turnString;
        static int animationFrames = 0;
        static Boolean showAButton = false;
        static Color gamertagColour = Color.White;

        // restart the YourTurnDisplayBox and animation
        public static void reset()
        {
            IPlayerData player = BoardGameLogic.getCurrentPlayer();
            // With no current player the box keeps its previous state.
            if (player == null) return;

            turnString = player.getGamertag();
            // The leading spaces push "turn" to the right on the second line.
            turnString = turnString + "'s\n                         turn";
            animationFrames = 0;
            gamertagColour = hashedColorFromGamertag(player.getGamertag().GetHashCode());
            currentState = State.COME_ONSCREEN;
        }

        public static Boolean isDone()
        {
            return (currentState == State.DONE);
        }

        // is an offset value [0,1] during the animation's coming onscreen phase
        public static float getBoxOnscreenOffset(int frame, int totalFrames)
        {
            // Eases from 0 to 1 and slows at the end. Frame 20 of 40 gives sin(pi/4), about 0.707.
            return (float)Math.Sin(1f * frame * MathHelper.PiOver2 / totalFrames);
        }

        // is an offset value [0,1] during the animation's going offscreen phase
        public static float getBoxOffscreenOffset(int frame, int totalFrames)
        {
            // Eases from 0 to 1 and speeds up at the end. Frame 20 of 40 gives about 0.293.
            return ((float)-Math.Cos(1f * frame * MathHelper.PiOver2 / totalFrames)) + 1.0f;
        }

        public static void Update(GameTime gameTime)
        {
            switch (currentState)
            {
                case State.COME_ONSCREEN:
                case State.COME_OFFSCREEN:
                    animationFrames++;
                    break;

                case State.WAIT_INPUT:
                    IPlayerData player = BoardGameLogic.getCurrentPlayer();
                    if (player == null) return;

                    switch (player.getPlayerType())
                    {
                        case PlayerType.LOCAL:

                            // if the dialog's buttons are not those of the local player's and 
                            // the local player pressed A, slide away
                            if (BoardGameLogic.pausedButtonHandler != player.getButtons() &&
                                player.getButtons().getIsAPressed())
                            {
                                currentState = State.COME_OFFSCREEN;

                                // message the remote player that it is time to dismiss the dialog
                                OnlineMessageManager.writeMessageID(NetworkMessageID.DISMISS_DIALOG);
                                // Only the local side sends this; the remote side polls for it
                                // each frame below.
                                OnlineMessageManager.sendDataOverNetwork(true);
                            }
                            break;
                        case PlayerType.REMOTE:
                            MessageBase msg = OnlineMessageManager.findMessage(NetworkMessageID.DISMISS_DIALOG);
                            if (msg != null) currentState = State.COME_OFFSCREEN;
                            break;

                        case PlayerType.CPU:    // in 50 frames the dialog will dismiss
                            // animationFrames is reused as a wait counter and zeroed on leaving,
                            // so the slide-off starts at frame 0. The other player types enter
                            // with it already zeroed by Draw.
                            animationFrames++;
                            if (animationFrames > 50)
                            {
                                animationFrames = 0;
                                currentState = State.COME_OFFSCREEN;
                            }
                            break;
                    }
                    break;
            }
        }

        public static void Draw(SpriteBatch sb)
        {
            int xOffset = 0;

            // if we are waiting onscreen or animating, put a value guiding how 
            // much to shift each element and if we've reached a new state
            switch (currentState)
            {
                case State.COME_ONSCREEN:

                    if (animationFrames >= ANIMATION_LENGTH) 
                    {
                        // this little bit of code is just because i dont want to waste player.getButtons()
                        // lots of cpu calls in update. Only call it once when we first enter wait_input.
                        IPlayerData player = BoardGameLogic.getCurrentPlayer();
                        // Decided once on entering WAIT_INPUT, so Draw does not query the player
                        // every frame.
                        showAButton = (player != null && player.getPlayerType() == PlayerType.LOCAL);

                        animationFrames = 0;
                        currentState = State.WAIT_INPUT;
                    }
                    else
                    {
                        // Slides in from the right, 870 down to 0. Frame 20 of 40 gives 870 - 615
                        // = 255.
                        xOffset = 870 - (int)(getBoxOnscreenOffset(animationFrames, ANIMATION_LENGTH) * 870);
                    }

                    break;

                case State.COME_OFFSCREEN:
                    if (animationFrames >= ANIMATION_LENGTH)
                    {
                        animationFrames = 0;
                        currentState = State.DONE;
                    }
                    else
                    {
                        // Slides left to -1000, which puts the 640-wide box at x 320 fully past
                        // the left edge.
                        xOffset = -(int)(getBoxOffscreenOffset(animationFrames, ANIMATION_LENGTH) * 1000);
                    }

                    break;
            }

            // This also skips drawing on the frame the state became DONE.
            if (currentState == State.DONE) return;

            // now we just draw the bloody thing at the xOffset position!
            UITextBox.Draw(sb, new Rectangle(320 + xOffset, 190, 640, 160), Color.LightSkyBlue*0.7f);
            FontHandler.bubbleText(sb, turnString, new Vector2(330 + xOffset, 200), gamertagColour);

            if (currentState == State.WAIT_INPUT && showAButton)
            {
                sb.Draw(WorldSpriteHashtable.GetSprite(@"button-a"), new Rectangle(910 + xOffset, 330, 40, 40), Color.White);
            }
        }

        /// <summary>
        /// Hash 1000 gives R 50, G 120, B 140. A negative hash gives negative remainders that wrap
        /// when cast to byte, so -5 gives R 251.
        /// </summary>
        static Color hashedColorFromGamertag(int gamertagHashCode)
        {
            return new Color() 
            { 
                R = (byte)((gamertagHashCode % 190)), 
                G = (byte)((gamertagHashCode / 2) % 190), 
                B = (byte)(190 - (gamertagHashCode % 190)),
                A = 255
            };
        }

    }
}
