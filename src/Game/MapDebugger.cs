/*
 * Renders a 5 by 5 grid of screen-sized views of one map into offscreen render targets, then draws
 * them shrunk side by side as a single mosaic. preDraw has to run before Draw. It creates the
 * targets on first use, moves the map camera to each tile's world position, draws the map into
 * that tile's target, and then restores the back buffer. Draw only copies the 25 finished targets
 * to the screen, so it relies on preDraw having already filled the array. Update just advances the
 * map.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using AvatarParty.World;

namespace AvatarParty.Game
{
    public static class MapDebugger
    {
        /// <summary>
        /// Built once, when the class is first touched, and shared by every pass.
        /// </summary>
        private static WorldMap map = VolcanoTrench.createMap();
        private static RenderTarget2D offscreenTex = null;
        private static RenderTarget2D[] offscreenTexes = null;

        const int texesWidth = 5;
        const int texesHeight = 5;
        /// <summary>
        /// Each tile is drawn at this fraction of the screen size. For example, with a 1280 by 720
        /// screen each tile is 352 by 198 pixels.
        /// </summary>
        const float scaleFactor = 0.275f;

        /// <summary>
        /// World position shown in tile (0,0). Tile (x,y) shows zeroOffset plus (x * screenWidth, y
        /// * screenHeight), so neighbouring tiles show neighbouring map areas.
        /// </summary>
        private static Point zeroOffset = new Point(870, 500);

        public static void Update(GameTime gameTime)
        {
            map.Update(gameTime);
        }

        public static void Draw(SpriteBatch sb)
        {
            int stWidth = (int)(Game1.screenWidth * scaleFactor);
            int stHeight = (int)(Game1.screenHeight * scaleFactor);

            for (int x = 0; x < texesWidth; ++x)
            {
                for (int y = 0; y < texesHeight; ++y)
                {
                    // Row-major index y * texesWidth + x, the same layout preDraw uses when
                    // filling the targets.
                    sb.Draw(offscreenTexes[y * texesWidth + x], new Rectangle(x * stWidth, y * stHeight, stWidth, stHeight), Color.White);
                }
            }
        }

        public static void preDraw(SpriteBatch sb)
        {
            // The null check on offscreenTex gates creating all the targets, so they are allocated
            // only on the first call.
            if (offscreenTex == null)
            {
                offscreenTex = new RenderTarget2D(sb.GraphicsDevice, Game1.screenWidth, Game1.screenHeight);
                offscreenTexes = new RenderTarget2D[texesWidth * texesHeight];
                for (int i = 0; i < offscreenTexes.Length; ++i)
                {
                    offscreenTexes[i] = new RenderTarget2D(sb.GraphicsDevice, Game1.screenWidth, Game1.screenHeight);
                }
            }

            for (int x = 0; x < texesWidth; ++x)
            {
                for (int y = 0; y < texesHeight; ++y)
                {
                    // The camera is moved before each pass so that the map draws the area
                    // belonging to this tile.
                    map.moveCameraTo(zeroOffset.X + x * Game1.screenWidth, zeroOffset.Y + y * Game1.screenHeight);
                    sb.GraphicsDevice.SetRenderTarget(offscreenTexes[y * texesWidth + x]);
                    sb.Begin();
                    map.Draw(sb);
                    sb.End();
                }
            }

            // Switches back to the back buffer so that later drawing goes to the screen, not to
            // the last tile.
            sb.GraphicsDevice.SetRenderTarget(null);
        }
    }
}
