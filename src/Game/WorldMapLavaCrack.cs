/*
 * Draws a crack sprite chosen by the type string, then lays a matching glow sprite over it with
 * additive blending and an orange tint. The constructor resizes the bounds to the crack texture,
 * replacing the 344 by 352 passed to the base.
 */
using AvatarParty.World;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Game
{
    public class WorldMapLavaCrack : WorldMapObject
    {
        Texture2D crack, crackGlow;

        public WorldMapLavaCrack(WorldMapLayer layer, int X, int Y, string type)
            : base(layer, new Rectangle(X, Y, 344, 352))
        {
            crack = WorldSpriteHashtable.GetSprite("lavacrack" + type);
            crackGlow = WorldSpriteHashtable.GetSprite("lavacrack" + type + "glow");

            setBoundsRect(new Rectangle(X, Y, crack.Width, crack.Height));
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            sb.Draw(crack, drawBounds, Color.White);

            // Switches to additive blending for the glow and afterwards begins a default batch, so
            // the caller's original Begin settings are not kept.
            sb.End();
            sb.Begin(SpriteSortMode.Deferred, BlendState.Additive);

            sb.Draw(crackGlow, drawBounds, new Color(200, 120, 40));

            sb.End();
            sb.Begin();
        }
    }
}
