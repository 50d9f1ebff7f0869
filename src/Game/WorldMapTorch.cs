/*
 * Draws a torch with a flickering flame made of 15 short-lived flame sprites kept in a ring
 * buffer. Each Update lifts and fades every flame. createFlame then reuses the slot at
 * flameToChange for a fresh flame and advances that index, wrapping at the end. Draw paints the
 * torch and its shadow normally and the live flames in an additive pass.
 */
using AvatarParty.Misc;
using AvatarParty.World;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Game
{
    public class WorldMapTorch : WorldMapObject
    {
        private struct Flame
        {
            /// <summary>
            /// Position relative to the torch's bounds; X and Y name the flame's centre, because
            /// Draw rotates about the middle of the sprite.
            /// </summary>
            public Rectangle drawRect;
            public Texture2D flameTex;
            public int speed;
            public float alpha;
            public float rotation;
        }

        Flame[] flames;
        int frame;
        int flameToChange;

        public WorldMapTorch(WorldMapLayer layer, int X, int Y)
            : base(layer, new Rectangle(X, Y, 85, 230))
        {
            flames = new Flame[15];
            frame = 0;
            flameToChange = 0;
        }

        public override void Update(GameTime gameTime)
        {
            frame ++;
            
            for (int i = 0; i < flames.Length; i++)
            {
                flames[i].drawRect.Y -= flames[i].speed;
                // A new flame is created every update and a slot is reused after 15 updates, so a
                // flame still has about 0.25 alpha when it is replaced.
                flames[i].alpha -= 0.05f;
                
                if (flames[i].alpha < 0)
                {
                    flames[i].alpha = 0;
                }
            }
            
            createFlame();
        }
        
        private void createFlame()
        {
            flames[flameToChange].alpha = 1.0f;
            // Rises 1 to 4 px per update, since the upper bound is exclusive.
            flames[flameToChange].speed = StaticUtilities.getRNG().Next(1, 5);
            flames[flameToChange].rotation = MathHelper.ToRadians(StaticUtilities.getRNG().Next(360));
            
            Texture2D tex = null;
            
            switch (StaticUtilities.getRNG().Next(2))
            {
                case 0:
                    tex = WorldSpriteHashtable.GetSprite("torchflame1");
                    break;
                
                case 1:
                    tex = WorldSpriteHashtable.GetSprite("torchflame2");
                    break;
            }
            
            flames[flameToChange].flameTex = tex;
            flames[flameToChange].drawRect.Width = tex.Width;
            flames[flameToChange].drawRect.Height = tex.Height;
            // Spawns 40 to 59 px right and 50 to 59 px down from the bounds' top-left, near the
            // top of the torch sprite that Draw places at Y+50.
            flames[flameToChange].drawRect.X = StaticUtilities.getRNG().Next(40, 60);
            flames[flameToChange].drawRect.Y = StaticUtilities.getRNG().Next(50, 60);
            
            frame = 0;
            
            // Advancing and wrapping overwrites the slots oldest first.
            flameToChange ++;
            
            if (flameToChange >= flames.Length)
            {
                flameToChange = 0;
            }
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"), new Rectangle(drawBounds.X + 15, drawBounds.Y + 205, 60, 30), Color.Black);
            sb.Draw(WorldSpriteHashtable.GetSprite("torch"), new Rectangle(drawBounds.X + 15, drawBounds.Y + 50, 55, 180), Color.White);

            sb.End();
            sb.Begin(SpriteSortMode.Deferred, BlendState.Additive);

            for (int i = 0; i < flames.Length; i++)
            {
                // Slots stay empty until createFlame first fills them, one per update, so the
                // first frames skip the unfilled slots.
                if (flames[i].flameTex != null && flames[i].alpha > 0)
                {
                    Rectangle flameRect = flames[i].drawRect;
                    flameRect.X += drawBounds.X;
                    flameRect.Y += drawBounds.Y;
                    // Scaling the orange tint by alpha makes each flame fade out under additive
                    // blending.
                    sb.Draw(flames[i].flameTex, flameRect, null,
                        new Color(200, 80, 0) * flames[i].alpha, flames[i].rotation,
                        new Vector2(flameRect.Width / 2, flameRect.Height / 2),
                        SpriteEffects.None, 0);
                }
            }
            
            // Begins a default batch again; the caller's original Begin settings are not restored.
            sb.End();
            sb.Begin();
        }
    }
}
