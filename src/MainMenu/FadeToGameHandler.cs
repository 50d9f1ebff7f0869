/*
 * Starts a new board game and holds a short fade before play begins. goToGame sets up the fade,
 * map and game logic and puts the flow in the fade state; Update then counts frames down and
 * switches to in-game at zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AvatarParty;
using AvatarParty.Avatars;
using AvatarParty.Misc;
using AvatarParty.BoardSpace;
using AvatarParty.Audio;
using AvatarParty.Game;
using AvatarParty.Network;

namespace AvatarParty.MainMenu
{
    public static class FadeToGameHandler
    {
        private static int fadeFrames;

        public static void goToGame()
        {
            MusicHandler.playSoundEffect("textboxbeep");
            MusicHandler.stopBackgroundSong(false);

            // Both the screen fade and Update's countdown use this value, so 50 calls to Update
            // reach the in-game state.
            FadeToGameHandler.fadeFrames = 50;
            ScreenFade.reset(Color.Black, true, FadeToGameHandler.fadeFrames);

            BoardRenderer.setMap(VolcanoTrench.createMap());
            BoardGameLogic.startNewGame();
            GameFlowHandler.currentState = GameFlowHandler.State.FADE_TO_GAME;
        }

        public static void Update(GameTime gameTime)
        {
            FadeToGameHandler.fadeFrames--;
            if (fadeFrames <= 0)
                GameFlowHandler.currentState = GameFlowHandler.State.IN_GAME;
        }

        public static void Draw(SpriteBatch sb)
        {
            // Keeps the scrolling sky drawn behind the fade.
            SkyboxScrollHandler.Draw(sb);
        }
    }
}
