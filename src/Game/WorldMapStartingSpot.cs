/*
 * Static marker that stretches the start-space sprite over its 350 by 220 bounds with no tint;
 * Update does nothing.
 */
using AvatarParty.World;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Game
{
    public class WorldMapStartingSpot : WorldMapObject
    {
        public WorldMapStartingSpot(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 350, 220))
        {
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("startspace"), drawBounds, Color.White);
        }
    }
}
