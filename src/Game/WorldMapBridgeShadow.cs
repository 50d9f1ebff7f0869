/*
 * Static overlay that draws the bridge shadow sprite across its 586 by 220 bounds at 40% opacity;
 * Update does nothing.
 */
using AvatarParty.World;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Game
{
    public class WorldMapBridgeShadow : WorldMapObject
    {
        public WorldMapBridgeShadow(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 586, 220))
        {
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            // Multiplying White by 0.4 scales all four channels, which with XNA's premultiplied
            // alpha gives a 40% translucent sprite.
            sb.Draw(WorldSpriteHashtable.GetSprite("bridgeshadow"), drawBounds, Color.White * 0.4f);
        }
    }
}
