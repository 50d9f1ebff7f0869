/*
 * Keeps 18 rising heat sparks in screen coordinates, independent of where the layer draws this
 * object, and moves them against camera motion for a parallax effect. Update lazily loads the
 * textures and measures how far the camera moved since the previous call. It then either rebuilds
 * every spark after a large jump, or advances and recycles each spark. Draw paints each spark at
 * half opacity and then its glow in an additive pass, and the seeded Random makes the starting
 * layout repeat from run to run.
 */
using System;
using AvatarParty.World;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Game
{
    public class WorldMapHeatSparks : WorldMapObject
    {
        private struct Spark
        {
            public int frame;
            public float X;
            public float Y;
            public float Yspeed;
            public float waveAmplitude;
            public float waveSpeed;
            public int sparkTex;
            /// <summary>
            /// Horizontal position after the sine wobble is added to X; Update recomputes it, and
            /// Draw uses it in place of X.
            /// </summary>
            public int realX;
        }

        /// <summary>
        /// Filled on the first Update rather than in the constructor; Draw skips everything until
        /// then.
        /// </summary>
        Texture2D[] sparxTex;
        Texture2D[] sparxTexGlow;

        Spark[] sparks;
        Random rng;
        /// <summary>
        /// Camera position from the previous Update; 0,0 is treated as having no previous value, so
        /// no movement is measured while the camera sits at the origin.
        /// </summary>
        int lastCameraX, lastCameraY;

        public WorldMapHeatSparks(WorldMapLayer layer) : base(layer, new Rectangle(0, 0, 5500, 4000))
        {
            sparks = new Spark[18];
            rng = new Random(45678);

            for (int i = 0; i < sparks.Length; i++)
            {
                sparks[i] = makeNewSpark();
                // Spreads the initial sparks over the whole screen height instead of starting them
                // all at the bottom edge.
                sparks[i].Y = rng.Next(Game1.screenHeight);
            }
        }

        private Spark makeNewSpark()
        {
            // Each new spark starts at the bottom edge with a rise of 0.5 to 5 px per frame, a
            // wobble of 3 to 33 px, a wobble divisor of 8 to 28, and one of three textures.
            return new Spark()
            {
                frame = 0,
                Y = Game1.screenHeight,
                X = rng.Next(Game1.screenWidth),
                Yspeed = (float)((rng.NextDouble() * 4.5) + 0.5),
                waveAmplitude = (float)((rng.NextDouble() * 30) + 3),
                waveSpeed = (float)((rng.NextDouble() * 20) + 8),
                sparkTex = rng.Next(3)
            };
        }

        public override void Update(GameTime gameTime)
        {
            if (sparxTex == null)
            {
                sparxTex = new Texture2D[3];
                sparxTexGlow = new Texture2D[3];

                for (int i = 0; i < 3; i++)
                {
                    sparxTex[i] = WorldSpriteHashtable.GetSprite("heatspark" + (i + 1));
                    sparxTexGlow[i] = WorldSpriteHashtable.GetSprite("heatspark" + (i + 1) + "glow");
                }
            }

            Rectangle camera = getLayer().getWorldMap().getCameraRect();
            int cameraXdiff = 0, cameraYdiff = 0;

            if (lastCameraX != 0 || lastCameraY != 0)
            {
                cameraXdiff = camera.X - lastCameraX;
                cameraYdiff = camera.Y - lastCameraY;
            }

            lastCameraX = camera.X;
            lastCameraY = camera.Y;

            // A jump of more than 30 px on either axis in one update scatters all sparks afresh
            // instead of sliding them off screen.
            if (Math.Abs(cameraXdiff) > 30 || Math.Abs(cameraYdiff) > 30)
            {
                //camera teleport, recreate all

                for (int i = 0; i < sparks.Length; i++)
                {
                    sparks[i] = makeNewSpark();
                    sparks[i].Y = rng.Next(Game1.screenHeight);
                }

                return;
            }


            for (int i = 0; i < sparks.Length; i++)
            {
                sparks[i].frame++;
                sparks[i].Y -= sparks[i].Yspeed;
                // Sparks move 1.3 times the camera's movement, in the opposite direction, so they
                // appear to lie closer to the viewer than the map.
                sparks[i].X -= cameraXdiff * 1.3f;
                sparks[i].Y -= cameraYdiff * 1.3f;
                // Example: frame 40 with waveSpeed 20 and amplitude 10 adds 10·sin(2), about 9 px.
                sparks[i].realX = (int)(sparks[i].X + (Math.Sin(sparks[i].frame / sparks[i].waveSpeed) * sparks[i].waveAmplitude));

                // Only the first matching case applies. Sparks that rise past the top start again
                // at the bottom, and the other cases refill the edge the camera is moving toward.
                if (sparks[i].Y < -30)
                {
                    sparks[i] = makeNewSpark();
                }
                else if (cameraXdiff > 0 && sparks[i].realX < -30)
                {
                    sparks[i] = makeNewSpark();
                    sparks[i].X = Game1.screenWidth;
                    sparks[i].Y = rng.Next(Game1.screenHeight);
                }
                else if (cameraXdiff < 0 && sparks[i].realX > Game1.screenWidth)
                {
                    sparks[i] = makeNewSpark();
                    sparks[i].X = -10;
                    sparks[i].Y = rng.Next(Game1.screenHeight);
                }
                else if (cameraYdiff != 0 && sparks[i].Y > Game1.screenHeight)
                {
                    sparks[i] = makeNewSpark();
                    // Placed so that only the bottom 4 px of the glow sprite are on screen at the
                    // top edge.
                    sparks[i].Y = -sparxTexGlow[sparks[i].sparkTex].Height + 4;
                }
            }
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            // Textures load in Update, so nothing is drawn before the first Update.
            if (sparxTex == null)
            {
                return;
            }

            for (int i = 0; i < sparks.Length; i++)
            {
                int k = sparks[i].sparkTex;
                // drawBounds is ignored; sparks are placed directly in screen pixels.
                sb.Draw(sparxTex[k], new Rectangle(sparks[i].realX, (int)sparks[i].Y,
                    sparxTex[k].Width, sparxTex[k].Height), Color.White * 0.5f);
            }

            // Ends the caller's batch to switch to additive blending for the glow, then begins a
            // default batch again, so the caller's original Begin settings are not restored.
            sb.End();
            sb.Begin(SpriteSortMode.Deferred, BlendState.Additive);

            for (int i = 0; i < sparks.Length; i++)
            {
                int k = sparks[i].sparkTex;
                // The dark red-orange tint keeps the additive glow faint.
                sb.Draw(sparxTexGlow[k], new Rectangle(sparks[i].realX, (int)sparks[i].Y,
                    sparxTexGlow[k].Width, sparxTexGlow[k].Height), new Color(100, 10, 5));
            }

            sb.End();
            sb.Begin();
        }
    }
}
