/*
 * Fills a rectangle of the map with a flat lava colour dotted with 60 chunk sprites that each
 * drift in a small circle, with shaded strips down both sides. The constructor places the chunks
 * once from a seeded Random and retries any chunk that overlaps one already placed, so the same
 * seed gives the same layout. Update turns each chunk's offset vector a little per frame. Draw
 * adds that offset to the chunk's stored position relative to drawBounds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Misc;
using System.Collections.Generic;

namespace AvatarParty.Game
{
    public class WorldMapLava : WorldMapObject
    {
        struct LavaParticle
        {
            public Texture2D sprite;
            public Rectangle drawRect;
            /// <summary>
            /// Displacement from the chunk's resting spot, 5 to 9 px long; Update rotates it by
            /// offsetSpeed radians every frame.
            /// </summary>
            public Vector2 rotationOffset;
            public float offsetSpeed;
            public SpriteEffects effects;
        }

        /// <summary>
        /// createParticle picks one of these at random for each chunk.
        /// </summary>
        static string[] chunks = {
                       "lavachunk1", "lavachunk2", "lavachunk3", "lavachunk4", "lavachunk5",
                       "lavachunk6", "lavachunk7", "lavachunk8", "lavachunk9", "lavachunk10",
                       "lavachunk11" };
        
        List<LavaParticle> particles;

        public WorldMapLava(WorldMapLayer layer, Rectangle drawRect, int rngSeed) : base(layer, drawRect)
        {
            particles = new List<LavaParticle>();
            
            Random rng = new Random(rngSeed);
            
            for (int i = 0; i < 60; i++)
            {
                LavaParticle createdParticle = createParticle(drawRect, rng);
                
                bool intersect = false;
                
                //Lots of intersect code in here.
                //for loops and intersects, ultimate cpu gulping.
                for (int t = 0; t < particles.Count; t++)
                {
                    if (createdParticle.drawRect.Intersects(particles[t].drawRect))
                    {
                        intersect = true;
                        break;
                    }
                }
                
                if (intersect)
                {
                    // Decrementing i repeats this iteration, so the loop ends only after 60 chunks
                    // fit without overlapping; a rectangle too small for that keeps retrying.
                    i--;
                }
                else
                {
                    particles.Add(createdParticle);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                // LavaParticle is a struct and the list indexer returns a copy, so the changed
                // copy must be written back.
                LavaParticle ptemp = particles[i];
                
                ptemp.rotationOffset = Vector2.Transform(particles[i].rotationOffset, Matrix.CreateRotationZ(particles[i].offsetSpeed));
                
                particles[i] = ptemp;
            }
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            // The base lava colour is a single white pixel stretched over the bounds and tinted.
            sb.Draw(WorldSpriteHashtable.GetSprite("whitepixel"), drawBounds, new Color(232, 33, 0));

            for (int i = 0; i < particles.Count; i++)
            {
                Rectangle rect = particles[i].drawRect;
                rect.X += (int)(drawBounds.X + particles[i].rotationOffset.X);
                rect.Y += (int)(drawBounds.Y + particles[i].rotationOffset.Y);
                sb.Draw(particles[i].sprite, rect, null, Color.White, 0, new Vector2(0, 0), particles[i].effects, 0);
            }

            // 49 px shading strips on the left edge and, flipped, on the right edge are drawn last
            // so they cover chunks at the sides.
            sb.Draw(WorldSpriteHashtable.GetSprite("lavashadow"), new Rectangle(drawBounds.X, drawBounds.Y, 49, drawBounds.Height), Color.White);
            sb.Draw(WorldSpriteHashtable.GetSprite("lavashadow"), new Rectangle(drawBounds.X + drawBounds.Width - 49, drawBounds.Y, 49, drawBounds.Height), null, Color.White, 0, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 0);
        }
        
        private LavaParticle createParticle(Rectangle drawRect, Random rng)
        {
            LavaParticle P = new LavaParticle();
            P.sprite = WorldSpriteHashtable.GetSprite(chunks[rng.Next(chunks.Length)]);
            
            int w = P.sprite.Width;
            int h = P.sprite.Height;
            
            // rng.Next needs the rectangle to be at least as wide and as tall as the chosen
            // sprite; subtracting the sprite size keeps the chunk fully inside.
            P.drawRect = new Rectangle(drawRect.X + rng.Next(drawRect.Width - w), drawRect.Y + rng.Next(drawRect.Height - h), w, h);
            // Stored relative to the rectangle's corner so that Draw can add whatever drawBounds
            // it receives.
            P.drawRect.X -= drawRect.X;
            P.drawRect.Y -= drawRect.Y;
            
            // Gives −0.03 to 0.027 radians per frame, including 0 for chunks whose offset never
            // turns.
            P.offsetSpeed = 0.003f * rng.Next(-10, 10);
            // A vector of 5 to 9 px, rotated to a random whole-degree angle.
            P.rotationOffset = Vector2.Transform(new Vector2(0, rng.Next(5, 10)), Matrix.CreateRotationZ(MathHelper.ToRadians(rng.Next(360))));

            SpriteEffects SE = SpriteEffects.None;
            
            // The four cases cover every combination of horizontal and vertical flips.
            switch (rng.Next(4))
            {
                case 0:
                    SE = SpriteEffects.None;
                    break;

                case 1:
                    SE = SpriteEffects.FlipHorizontally;
                    break;
                
                case 2:
                    SE = SpriteEffects.FlipVertically;
                    break;
                
                case 3:
                    SE = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
                    break;
            }
            
            P.effects = SE;
            
            return P;
        }
    }
}
