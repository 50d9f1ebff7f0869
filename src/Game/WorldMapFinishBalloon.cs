/*
 * Draws a finish-line balloon that sways slowly about its initial tilt, with a ground shadow that
 * slides sideways as the balloon leans. Update only counts frames, and Draw derives the angle from
 * that counter. initialFrame lets several balloons start at different points in the sway.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Misc;

namespace AvatarParty.Game
{
    public class WorldMapFinishBalloon : WorldMapObject
    {
        Texture2D balloonTex;
        float initialRotation;
        int frame;

        public WorldMapFinishBalloon(WorldMapLayer layer, int X, int Y, int balloonType, float initialRotation,  int initialFrame) : base(layer, new Rectangle(X, Y, 150, 259))
        {
            this.initialRotation = initialRotation;
            frame = initialFrame;

            // Only types 0, 1 and 2 choose a texture; any other value leaves balloonTex unset.
            switch (balloonType)
            {
                case 0:
                    balloonTex = WorldSpriteHashtable.GetSprite("balloon-blue");
                    break;
                
                case 1:
                    balloonTex = WorldSpriteHashtable.GetSprite("balloon-green");
                    break;

                case 2:
                    balloonTex = WorldSpriteHashtable.GetSprite("balloon-red");
                    break;
            }
        }

        public override void Update(GameTime gameTime)
        {
            frame ++;
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            // Sways ±0.05 radians around initialRotation, completing one full cycle every 60π
            // frames (about 188).
            float rotation = initialRotation + (float)Math.Sin(frame / 30f) * 0.05f;
            // At a lean of 0.05 radians, the shadow shifts about 12 px.
            int shadowOffset = (int)(250.0 * Math.Sin(rotation));

            sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"), new Rectangle(drawBounds.X - 30 + shadowOffset, drawBounds.Y + 230, 160, 60), Color.Black);
            // The origin 49,259 is the sprite's bottom centre, and the destination is offset to
            // match, so the balloon swings about its base.
            sb.Draw(balloonTex, new Rectangle(drawBounds.X + 50, drawBounds.Y + 259, 98, 259),
                null, Color.White, rotation,
                new Vector2(49, 259),
                SpriteEffects.None, 0);
        }
    }
}
