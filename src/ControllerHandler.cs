/*
 * Holds up to MAX_LOCAL_PLAYERS button handlers, where a null slot means no player, and updates or
 * pauses the rumble of each filled slot.
 */
using Microsoft.Xna.Framework;

namespace AvatarParty
{
    public static class ControllerHandler
    {
        public static ButtonHandler[] players = new ButtonHandler[ButtonHandler.MAX_LOCAL_PLAYERS];

        public static void Update(GameTime gameTime)
        {
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i] != null)
                {
                    players[i].Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Pausing keeps each rumble's remaining frames, so the next Update resumes it.
        /// </summary>
        public static void setPaused()
        {
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i] != null)
                    players[i].rumbler.pauseRumble();
            }
        }
    }
}
