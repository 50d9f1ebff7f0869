/*
 * Covers the screen with a colour whose opacity steps toward solid or toward clear. reset picks
 * the colour, direction and length in frames. Each Update moves alpha by a fixed step per call,
 * regardless of elapsed time, until it clamps at 0 or 1. Draw skips the overlay only when it is
 * fully transparent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Misc
{
    public static class ScreenFade
    {
        static Color fadeColour;
        static float alphaChange;

        static float alpha = 0.0f;
        static bool isChangingAlpha = false;
        public static void reset(Color colour,bool isFadeOut,int frames)
        {
            fadeColour = colour;
            isChangingAlpha = true;
            // 30 frames gives steps of 1/30. Zero frames gives an infinite step, which clamps on
            // the first Update.
            alphaChange = 1.0f / frames;
            if(isFadeOut)
            {
                alpha = 0.0f;
            }
            else
            {
                alpha = 1.0f;
                alphaChange *= -1.0f;
            }
        }

        public static void Update(GameTime gameTime)
        {
            if (!isChangingAlpha)
                return;
            alpha += alphaChange;
            if(alpha <= 0.0f)
            {
                alpha = 0.0f;
                isChangingAlpha = false;
            }
            else if(alpha >= 1.0f)
            {
                alpha = 1.0f;
                isChangingAlpha = false;
            }
        }

        public static void Draw(SpriteBatch sb)
        {
            // After a fade-out ends, alpha stays at 1 and the overlay keeps being drawn until a
            // fade-in.
            if (alpha <= 0.0f)
                return;
            sb.Draw(WorldSpriteHashtable.GetSprite("whitepixel"), new Rectangle(0, 0, Game1.screenWidth, Game1.screenHeight), fadeColour * alpha);
        }
    }
}
