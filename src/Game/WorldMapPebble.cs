/*
 * Static pebble sprite drawn over its 60 by 36 bounds, with an 80 by 40 black shadow sprite
 * beneath it, shifted 5 px down.
 */
using AvatarParty.World;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Game
{
    public class WorldMapPebble : WorldMapObject
    {
        public WorldMapPebble(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 60, 36))
        {
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            // The shadow is drawn first so that the pebble covers it.
            sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"), new Rectangle(drawBounds.X, drawBounds.Y + 5, 80, 40), Color.Black);
            sb.Draw(WorldSpriteHashtable.GetSprite("pebble"), drawBounds, Color.White);
        }
    }
}
