/*
 * Static marker that stretches the finish-space sprite over its 417 by 172 bounds with no tint;
 * Update does nothing.
 */
using AvatarParty.World;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Game
{
    public class WorldMapFinishingSpot : WorldMapObject
    {
        public WorldMapFinishingSpot(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 417, 172))
        {
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("finishspace"), drawBounds, Color.White);
        }
    }
}
