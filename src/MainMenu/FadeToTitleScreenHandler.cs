/*
 * Fades the screen to black and, once 50 updates have passed, stops the dice roll, dialog box and
 * drum roll, resets TitleScreen and puts GameFlowHandler back in MAIN_MENU.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.Game;
using AvatarParty.Misc;

namespace AvatarParty.MainMenu
{
    public static class FadeToTitleScreenHandler
    {
        private static int frames = 0;
        private static bool isActive = false;

        public static void reset()
        {
            // Repeat calls during a running fade are ignored, so the 50-update countdown is not
            // restarted.
            if (isActive)
                return;

            ScreenFade.reset(Color.Black, true, 40);
            frames = 50;

            isActive = true;
        }

        public static void Update(GameTime gameTime)
        {
            if (!isActive)
                return;


            frames--;
            if (frames <= 0)
            {
                DiceRoll.abortDiceRoll();
                UIDialogBox.abortDialog();
                DrumRollHandler.stopDrumRoll();
                isActive = false;

                TitleScreen.reset();
                GameFlowHandler.currentState = GameFlowHandler.State.MAIN_MENU;
            }
        }
    }
}
