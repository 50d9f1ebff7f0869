/*
 * Scrolls two copies of the skybox left one pixel every three updates, one screen width apart so
 * together they fill the screen; Draw flips the second copy so the edges that meet mirror each
 * other.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.MainMenu
{
    /* Skybox has to move to be more interesting than space */
    public static class SkyboxScrollHandler
    {
        private const int MAX_INTERSCROLL = 3;
        private static int[] imageX = new int[2];
        private static int interscrollFrames = 0;

        public static void Update()
        {
            // Both positions start at 0, so the first Update lays the copies side by side at 0 and
            // screenWidth.
            if (imageX[0] == imageX[1])
            {
                imageX[0] = 0;
                imageX[1] = Game1.screenWidth;
            }

            interscrollFrames--;
            if (interscrollFrames <= 0)
            {
                interscrollFrames = MAX_INTERSCROLL;

                for (int i = 0; i < imageX.Length; i++)
                {
                    imageX[i]--;
                    // A copy that has slid a full width off the left jumps to screenWidth, just
                    // right of the other.
                    if (imageX[i] <= -Game1.screenWidth)
                        imageX[i] = Game1.screenWidth;
                }
            }
        }

        public static void Draw(SpriteBatch sb)
        {
            for (int i = 0; i < imageX.Length; i++)
                sb.Draw(WorldSpriteHashtable.GetSprite("skybox1"), new Rectangle(imageX[i], 0, Game1.screenWidth, Game1.screenHeight), null, Color.White, 0f, new Vector2(0, 0), i == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0f);
        }
    }
}
