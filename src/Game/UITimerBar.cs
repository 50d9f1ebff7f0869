/*
 * Keeps one shared countdown and draws it as a vertical tube of fluid. reset sets both the total
 * and remaining time. Update subtracts elapsed game time and clamps at zero. Draw scales the fluid
 * to the fraction left.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Game
{
    public static class UITimerBar
    {
        static float totalMs, currentMs;
        public static void reset(float milliseconds)
        {
            currentMs = milliseconds;
            totalMs = milliseconds;
        }
        public static void expireNow()
        {
            currentMs = 0;
        }
        public static bool isExpired()
        {
            return currentMs <= 0;
        }
        public static void Update(GameTime gameTime)
        {
            // Also true before any reset, since both fields start at 0. That lets Draw return
            // before dividing by a zero total.
            if (isExpired())
                return;
            currentMs -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (currentMs < 0)
                currentMs = 0;
        }
        public static void Draw(SpriteBatch sb,Point drawPt)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("timer-bg"), new Rectangle(drawPt.X, drawPt.Y, 49, 566), Color.White);
            if (isExpired())
                return;
            // Up to 550 px tall: 3000 of 6000 ms left gives 275 px.
            int height = (int)((currentMs / totalMs) * 550f);
            sb.Draw(WorldSpriteHashtable.GetSprite("timer-fluid"), new Rectangle(drawPt.X + 8, drawPt.Y + 558, 33, height), null, Color.White, 0.0f, new Vector2(0, 1), SpriteEffects.None, 0.0f);
        }
    }
}
