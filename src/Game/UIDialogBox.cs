/*
 * Shows queued dialog strings one at a time and advances when the current player dismisses the
 * front string. A local player presses A, and the dismissal is sent as DISMISS_DIALOG so peers
 * advance on it. CPU turns advance after a frame delay. reset must run first to clear the queue
 * and place the box.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Audio;
using AvatarParty.Network;

namespace AvatarParty.Game
{
    public static class UIDialogBox
    {
        private static Queue<string> stringsList = new Queue<string>();

        /// <summary>
        /// Counts Update calls while text is pending; drives both the CPU delay and the blinking
        /// arrow.
        /// </summary>
        private static uint animationFrame = 0;
        private static Point drawLocation;
        
        
        public static void reset()
        {
            stringsList.Clear();
            animationFrame = 0;
            drawLocation = new Point(265, 520);
        }

        public static void addString(string newString)
        {
            stringsList.Enqueue(newString);
        }

        public static bool isDone()
        {
            return stringsList.Count == 0;
        }

        private static void moveOn()
        {
            if (isDone())
            {                
                return;
            }
            MusicHandler.playSoundEffect("textboxbeep");
            // Removes the displayed string so Draw shows the next one, or nothing once the last is
            // gone.
            stringsList.Dequeue();
        }

        public static void setDrawPt(Point drawPt)
        {
            drawLocation = drawPt;
        }

        public static void abortDialog()
        {
            stringsList.Clear();
        }

        public static void Update(GameTime gameTime)
        {
            if (isDone())
            {
                return;
            }

            animationFrame++;
            IPlayerData curPlayer = BoardGameLogic.getCurrentPlayer();
            if (curPlayer == null)
            {
                return;
            }

            switch (curPlayer.getPlayerType())
            {
                case PlayerType.LOCAL:
                    // The press is ignored while pausedButtonHandler is this player's own handler.
                    if (BoardGameLogic.pausedButtonHandler != curPlayer.getButtons() && curPlayer.getButtons().getIsAPressed())
                    {
                        moveOn();
                        // Sent reliably so that a peer running this code sees DISMISS_DIALOG in
                        // its REMOTE branch and removes its own front string.
                        OnlineMessageManager.writeMessageID(NetworkMessageID.DISMISS_DIALOG);
                        OnlineMessageManager.sendDataOverNetwork(true);
                    }
                    break;

                case PlayerType.REMOTE:
                    if (OnlineMessageManager.findMessage(NetworkMessageID.DISMISS_DIALOG) != null)
                    {
                        moveOn();
                    }
                    break;

                case PlayerType.CPU:
                    // arbitrary delay before the computer moves on
                    if (animationFrame > 125)
                    {
                        // Resetting the counter makes each further string wait another 126 frames.
                        animationFrame = 0;
                        moveOn();
                    }
                    break;
            }
        }

        public static void Draw(SpriteBatch sb)
        {
            if (isDone())
            {
                return;
            }

            // The arrow shows for 15 of every 30 frames: frames 0 to 14 visible, 15 to 29 hidden.
            bool showArrow = (animationFrame % 30) < 15;
            UITextBox.Draw(sb, new Rectangle(drawLocation.X, drawLocation.Y, 750, 120), new Color(20, 30, 100), new Color(190, 190, 190));
            if(showArrow)
            {
                // The arrow spans 108 to 126 pixels down from the box top, so it crosses the box's
                // 120 pixel bottom edge.
                sb.Draw(WorldSpriteHashtable.GetSprite("dialog-arrow"), new Rectangle(drawLocation.X + 700, drawLocation.Y + 108, 30, 18), Color.White);
            }            
            sb.DrawString(FontHandler.smallText, stringsList.Peek(), new Vector2(drawLocation.X + 5, drawLocation.Y + 5), Color.White);
        }
    }
}
