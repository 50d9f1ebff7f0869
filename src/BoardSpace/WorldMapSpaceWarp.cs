/*
 * Runs a warp space whose sprite spins in place. Landing hands control to BoardRenderer.startWarp.
 * The rotation starts at a random whole-degree angle and grows by 0.03 radians on every Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Misc;

namespace AvatarParty.BoardSpace
{
    public class WorldMapSpaceWarp : WorldMapBoardSpace
    {
        private float rotation;

        public WorldMapSpaceWarp(WorldMapLayer layer, Point gridPt)
            : base(layer, gridPt)
        {
            // The random start angle, from 0 to 359 degrees, keeps several warp spaces from
            // spinning in step.
            rotation = MathHelper.ToRadians(StaticUtilities.getRNG().Next(360));
        }

        public override BoardSpaceAction onWalkOver(Boolean isReverse)
        {
            return BoardSpaceAction.DECREMENT;
        }

        public override void onLand()
        {
            BoardRenderer.startWarp();
        }

        public override void Update(GameTime gameTime)
        {
            rotation += 0.03f;
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            // The 120×120 sprite is drawn with its origin at its own centre, (60, 60). It is
            // placed at (65, 65) inside the space so that it rotates about that point.
            sb.Draw(WorldSpriteHashtable.GetSprite("spaces/warp"), new Rectangle(drawBounds.X + 65, drawBounds.Y + 65, 120, 120), null, Color.White, rotation, new Vector2(120 / 2, 120 / 2), SpriteEffects.None, 0);
        }
    }
}
