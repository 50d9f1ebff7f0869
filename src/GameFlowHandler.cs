/*
 * Routes each frame's update and draw calls to the screen that matches the shared static state;
 * other code switches screens by assigning currentState. Update always advances the screen fade
 * and online messages before the state's own update, and Draw puts the fade after the state's
 * content.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;

using AvatarParty.Game;
using AvatarParty.Misc;
using AvatarParty.MainMenu;
using AvatarParty.Network;
using AvatarParty.Avatars;

namespace AvatarParty
{
    public static class GameFlowHandler
    {
        /// <summary>
        /// Defaults to MAIN_MENU, the first enum value, until something assigns it. Every switch
        /// below reads it, so a change takes effect on the next call of each method.
        /// </summary>
        public static State currentState;
        public enum State { MAIN_MENU, PLAYER_JOIN, NETWORK_PICKER, FADE_TO_GAME, IN_GAME, AVATAR_DEBUG, MAP_DEBUG };

        public static void Update(GameTime gameTime) {
            // These two run in every state, before the state's own update.
            ScreenFade.Update(gameTime);
            OnlineMessageManager.Update();

            switch (GameFlowHandler.currentState) { 
                case State.MAIN_MENU :
                    // The four menu-side states also scroll the skybox; the in-game and debug
                    // states do not.
                    SkyboxScrollHandler.Update();
                    TitleScreen.Update(gameTime);
                    break;
                case State.PLAYER_JOIN :
                    SkyboxScrollHandler.Update();
                    PlayerSigninHandler.Update(gameTime);
                    break;
                case State.NETWORK_PICKER :
                    SkyboxScrollHandler.Update();
                    NetworkPickerHandler.Update(gameTime);
                    break;
                case State.FADE_TO_GAME :
                    SkyboxScrollHandler.Update();
                    FadeToGameHandler.Update(gameTime);
                    break;
                case State.IN_GAME :
                    BoardGameLogic.Update(gameTime);
                    break;
                case State.AVATAR_DEBUG :
                    AvatarDebugger.Update(gameTime);
                    break;
                case State.MAP_DEBUG:
                    MapDebugger.Update(gameTime);
                    break;
            }

           
        }

        public static void preDraw(SpriteBatch sb)
        {
            // The pie countdown pre-draw runs in every state; MAP_DEBUG is the only state that
            // adds its own pre-draw.
            UIPieCountdown.preDraw(sb);

            switch (GameFlowHandler.currentState)
            {
                case State.MAP_DEBUG:
                    MapDebugger.preDraw(sb);
                    break;
            }


            
            
        }

        public static void Draw(SpriteBatch sb) {
            switch (GameFlowHandler.currentState)
            {
                case State.MAIN_MENU :
                    TitleScreen.Draw(sb);
                    break;
                case State.PLAYER_JOIN :
                    PlayerSigninHandler.Draw(sb);
                    break;
                case State.NETWORK_PICKER :
                    NetworkPickerHandler.Draw(sb);
                    break;
                case State.FADE_TO_GAME :
                    FadeToGameHandler.Draw(sb);
                    break;
                case State.IN_GAME :
                    BoardGameLogic.Draw(sb);
                    break;
                case State.AVATAR_DEBUG:
                    AvatarDebugger.Draw(sb);
                    break;
                case State.MAP_DEBUG:
                    MapDebugger.Draw(sb);
                    break;
            }

            // Drawn after the state's content in every state, so the fade is issued after whatever
            // the screen drew.
            ScreenFade.Draw(sb);
        }

        /// <summary>
        /// Returns the Guide trial-mode flag directly on each call; nothing here caches it.
        /// </summary>
        public static bool inTrial() {
            return Guide.IsTrialMode;
        }
    }
}
